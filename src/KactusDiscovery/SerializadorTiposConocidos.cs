using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Serializador de una operación que incluye sus tipos conocidos ([ServiceKnownType])
    /// </summary>
    public class SerializadorTiposConocidos : DataContractSerializerOperationBehavior
    {
        readonly OperationDescription operacion;

        /// <summary>
        /// Private, so instances come only from Aplicar.
        /// </summary>
        SerializadorTiposConocidos(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        /// <summary>
        /// Pone este serializador en cada operación del contrato.
        /// Mono ignora [ServiceKnownType] en las operaciones síncronas: así se entregan al serializador.
        /// </summary>
        public static void Aplicar(ContractDescription contrato)
        {
            foreach (OperationDescription operacion in contrato.Operations)
            {
                // The default behavior is removed first so that only this one supplies the
                // operation's serializer.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorTiposConocidos(operacion));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // A null knownTypes list counts as empty. The operation's own known types are appended
            // to it.
            return new DataContractSerializer(type, name, ns, (knownTypes ?? new Type[0]).Concat(operacion.KnownTypes));
        }
    }
}
