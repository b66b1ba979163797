using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal de WCF hacia un servicio del servidor de aplicaciones Kactus
    /// </summary>
    /// <typeparam name="T">Contrato del servicio</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal de comunicación con el servicio
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// Constructor. El canal usa la seguridad de transporte de Windows (cifra, firma y autentica
        /// a ambos extremos); el WCF de Mono la acepta pero no la aplica en net.tcp
        /// </summary>
        /// <param name="direccion">Dirección del servidor de aplicaciones (host:puerto)</param>
        /// <param name="servicio">Nombre del servicio en el servidor</param>
        public ServiceWrapper(string direccion, string servicio)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + direccion + "/" + servicio));
            // This must happen before CreateChannel, which opens the factory; later changes to the
            // contract are not read.
            SerializadorTiposConocidos.Aplicar(fabrica.Endpoint.Contract);
            Channel = fabrica.CreateChannel();
        }
    }
}
