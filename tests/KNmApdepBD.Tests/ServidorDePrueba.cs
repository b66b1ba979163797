using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using KNmApdepBD;
using KNmApdepWCF;

namespace KNmApdepBD.Tests
{
    /// <summary>
    /// El stand-in del servidor de aplicaciones en el proceso de pruebas, en un puerto libre y una carpeta nueva
    /// </summary>
    public class ServidorDePrueba : IDisposable
    {
        /// <summary>
        /// A new folder per instance keeps each server's KNmApdep.db apart.
        /// </summary>
        public readonly string Carpeta = Path.Combine(Path.GetTempPath(), "KNmApdep" + Guid.NewGuid().ToString("N"));
        public readonly int Puerto;
        ServidorKNmApdep servidor;

        public ServidorDePrueba()
        {
            // Port 0 lets the system pick a free port. The listener is stopped so the service can
            // bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            servidor = ServidorKNmApdep.Iniciar(Puerto, Carpeta);
        }

        /// <summary>
        /// Crea KNmApdep como el cliente Delphi, sin entrar. El listener net.tcp de Mono puede perder una conexión
        /// que llega mientras se cierra otra sesión (la llamada espera entonces para siempre): se deja terminar ese cierre
        /// </summary>
        public KNmApdep Nuevo()
        {
            Thread.Sleep(200);
            KNmApdep puente = new KNmApdep();
            puente.Set_Appserver("127.0.0.1:" + Puerto, "KNmApdepWCF");
            return puente;
        }

        /// <summary>
        /// Crea KNmApdep como el cliente Delphi y entra con el usuario
        /// </summary>
        public KNmApdep Conectar(string usuario, out int estado, out object salida, out string error)
        {
            KNmApdep puente = Nuevo();
            estado = puente.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error);
            return puente;
        }

        public KNmApdep Conectar()
        {
            int estado;
            object salida;
            string error;
            return Conectar("ana", out estado, out salida, out error);
        }

        /// <summary>
        /// Detiene el servidor y lo vuelve a iniciar: las sesiones abiertas se pierden. Se cierra en lugar de Abort,
        /// que en Mono deja el hilo de aceptación del listener esperando para siempre
        /// </summary>
        public void Reiniciar()
        {
            // The same port and folder are reused, so the database survives and only the sessions
            // are lost.
            servidor.Close();
            servidor = ServidorKNmApdep.Iniciar(Puerto, Carpeta);
        }

        public void Dispose()
        {
            servidor.Close();
            // The folder is deleted after Close.
            Directory.Delete(Carpeta, true);
        }
    }
}
