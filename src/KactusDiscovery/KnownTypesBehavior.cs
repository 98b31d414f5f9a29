using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono's WCF never hands an operation's [ServiceKnownType] types to its serializer;
    // this behaviour passes them, on the client's endpoint and on the server's alike.
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operacion;

        public KnownTypesBehavior(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Union drops a type given both ways, so the serializer never receives it twice.
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operacion.KnownTypes).ToList());
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                // Without the removal the stock behaviour would stay beside this one and still
                // build serializers without the known types.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new KnownTypesBehavior(operacion));
            }
        }
    }
}
