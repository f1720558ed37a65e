// Stand-in for the add-on interfaces of the host program, which is not here: only the members
// that FAnalisis implements or calls.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace E_Sniper.AddOns.Interfaces
{
    /// <summary>A window that the host opens from an item of its menu.</summary>
    public interface IExtensionForm
    {
        string UID { get; }
        string MenuOption { get; }
    }

    /// <summary>An add-on that takes the camera types that the host offers.</summary>
    public interface ICameraUser
    {
        void SetExtensionCameras(IEnumerable<Type> cameras);
    }

    /// <summary>A camera of the host: it hands over each frame as a Bitmap that the receiver owns.</summary>
    public interface IEsniperCamera
    {
        int Width { get; set; }
        int Height { get; set; }
        int Fps { get; set; }
        event Action<Bitmap> OnNewImage;
        void Start();
        void Close();
        void ReleaseEvents();
        bool NeedsParameters { get; }
        void ShowParameterDialog();
        void ShowCameraConfiguration();
    }
}
