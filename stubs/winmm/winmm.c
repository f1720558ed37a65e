/* Stand-in for PlaySound of Windows' winmm.dll (sound output, a device): Mono loads this
   libwinmm.so for [DllImport("winmm.dll")]. It plays nothing: it writes "PlaySound <path>" on one
   line to standard error and returns 1 where the file exists, 0 where it doesn't. */
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

int PlaySound(const uint16_t *wav, uint32_t handle, uint32_t fdwSound)
{
    char path[4096];
    size_t n = 0;
    (void)handle;
    (void)fdwSound;
    /* UTF-16 to UTF-8; the paths that FAnalisis builds hold no surrogate pairs. */
    for (; wav != NULL && *wav != 0 && n + 4 < sizeof path; wav++) {
        uint16_t c = *wav;
        if (c < 0x80) {
            path[n++] = (char)c;
        } else if (c < 0x800) {
            path[n++] = (char)(0xC0 | (c >> 6));
            path[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            path[n++] = (char)(0xE0 | (c >> 12));
            path[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            path[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    path[n] = '\0';
    fprintf(stderr, "PlaySound %s\n", path);
    fflush(stderr);
    return access(path, F_OK) == 0 ? 1 : 0;
}
