using System.Runtime.InteropServices;
using Xunit;

namespace KNmApdepBD.Tests
{
    /// <summary>
    /// Sesiones perdidas al reiniciar el servidor de aplicaciones entre dos llamadas
    /// </summary>
    [Collection("Servidor")]
    public class SesionPerdidaTests
    {
        [Fact]
        public void TrasReiniciarElServidor_ReconectaSoloDondeSeReintenta()
        {
            // An own server rather than the shared fixture, so the restart cannot disturb other
            // tests.
            using (ServidorDePrueba servidor = new ServidorDePrueba())
            {
                int estado;
                object salida;
                string error;
                KNmApdep reintenta = servidor.Conectar();
                KNmApdep generico = servidor.Conectar();
                // This login fails for its empty user, yet the bridge is still called after the
                // restart.
                KNmApdep sinUsuario = servidor.Conectar("", out estado, out salida, out error);

                // Closing and reopening the host drops every session along with its user.
                servidor.Reiniciar();

                // EjecutarSQL is expected to recover with status 0. Generic fails with an
                // inactivity message, and the empty-user bridge fails with the login refusal.
                Assert.Equal(0, reintenta.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                Assert.Contains("tiempo de inactividad", Assert.Throws<COMException>(() => generico.Generic(new object[] { 1 }, out salida)).Message);
                Assert.Contains("usuario es obligatorio",
                    Assert.Throws<COMException>(() => sinUsuario.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error)).Message);
            }
        }
    }
}
