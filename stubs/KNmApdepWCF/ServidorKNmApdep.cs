// Stand-in del servidor de aplicaciones Kactus: host WCF del servicio KNmApdepWCF.
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KNmApdepBD.ServiceReference;

namespace KNmApdepWCF
{
    /// <summary>
    /// Host del servicio, una instancia por sesión, con su carpeta de datos
    /// </summary>
    public class ServidorKNmApdep : ServiceHost
    {
        /// <summary>
        /// Carpeta de la base KNmApdep.db y de los reportes
        /// </summary>
        public string Carpeta { get; private set; }

        ServidorKNmApdep(string carpeta) : base(typeof(ServicioKNmApdep))
        {
            Carpeta = carpeta;
        }

        /// <summary>
        /// Prepara la base y abre el servicio en net.tcp://127.0.0.1:puerto/KNmApdepWCF
        /// </summary>
        public static ServidorKNmApdep Iniciar(int puerto, string carpeta)
        {
            Directory.CreateDirectory(carpeta);
            int afectadas;
            ServicioKNmApdep.Ejecutar(carpeta, "CREATE TABLE IF NOT EXISTS salidas (codigo TEXT, fecha TEXT)", out afectadas);
            ServicioKNmApdep.Ejecutar(carpeta, "CREATE TABLE IF NOT EXISTS programas (codigo TEXT PRIMARY KEY, ruta TEXT)", out afectadas);

            ServidorKNmApdep servidor = new ServidorKNmApdep(carpeta);
            servidor.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            // Mono deja de aceptar conexiones con más sesiones abiertas que el mínimo de ambos límites (10 por omisión)
            servidor.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1000, MaxConcurrentCalls = 1000 });
            ServiceEndpoint punto = servidor.AddServiceEndpoint(typeof(IKNmApdepWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://127.0.0.1:" + puerto + "/KNmApdepWCF");
            SerializadorTiposConocidos.Aplicar(punto.Contract);
            servidor.Open();
            return servidor;
        }
    }
}
