using System.Drawing;
using AnalisisTiro.AddOn.Utiles;
using Xunit;

namespace AnalisisTiro.AddOn.Tests
{
    /// <summary>The rules that finding holes and the laser rest on.</summary>
    public class DeteccionTests
    {
        private static bool Activa(NeuronaBase neurona, double valor)
        {
            neurona.Entrada(new[] { valor });
            return neurona.Activa;
        }

        [Fact]
        public void NeuronasHoja_IntervaloCerradoAbajoYAbiertoArriba()
        {
            NeuronaIntervalo intervalo = new NeuronaIntervalo(3.5, 0.4, "TamRelP");
            Assert.False(Activa(intervalo, 0.39));
            Assert.True(Activa(intervalo, 0.4));
            Assert.True(Activa(intervalo, 3.49));
            Assert.False(Activa(intervalo, 3.5));

            NeuronaInferior inferior = new NeuronaInferior(0.27, "TamRelP");
            Assert.True(Activa(inferior, 0.26));
            Assert.False(Activa(inferior, 0.27));

            NeuronaSuperior superior = new NeuronaSuperior(40, "BMedio");
            Assert.False(Activa(superior, 39.9));
            Assert.True(Activa(superior, 40));

            // From an impact, each reads the property it names.
            superior.Entrada(new PuntoImpacto(5, 5, 40, 0, 0));
            Assert.True(superior.Activa);
            superior.Entrada(new PuntoImpacto(5, 5, 39, 0, 0));
            Assert.False(superior.Activa);
        }

        [Fact]
        public void PuntoImpacto_CreceConCadaPuntoYMideSuCaja()
        {
            PuntoImpacto p = new PuntoImpacto(10, 20, 90, 30, 60);
            // The fill hands the seed over again first: it stays one point.
            p.NuevoPunto(10, 20, 90, 30, 60);
            p.NuevoPunto(14, 20, 90, 30, 60);
            p.NuevoPunto(8, 24, 90, 30, 60);
            // On the middle column: a point like any other.
            p.NuevoPunto(11, 26, 90, 30, 60);

            Assert.Equal(new Rectangle(8, 20, 7, 7), p.rect);
            Assert.Equal(new PointF(11f, 23f), p.Centro);
            Assert.Equal((uint)((11 << 16) + 23), p.UCentro);
            Assert.Equal(4, p.Cuenta);
            Assert.Equal(4f / 49f, p.RelCuenta, 4);
            Assert.Equal(360 / 49, p.BMedio);

            // Moved, the box keeps its lines, and a point inside it adds none.
            p.Mover(0, 10);
            p.NuevoPunto(9, 31, 90, 30, 60);
            Assert.Equal(new Rectangle(8, 30, 7, 7), p.rect);
        }
    }
}
