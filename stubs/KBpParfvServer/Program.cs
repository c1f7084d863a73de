// Stand-in for the application server: hosts IKBpParfvWCF over net.tcp under Mono,
// with its data in one in-memory SQLite database shared by all sessions.
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using KBpParfvBD.ServiceReference;

namespace KBpParfvServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string address = "net.tcp://localhost:" + (args.Length > 0 ? args[0] : "8523") + "/KBpParfvWCF";
            ServiceHost host = new ServiceHost(typeof(KBpParfvWCF));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKBpParfvWCF), new NetTcpBinding(SecurityMode.None), address);
            foreach (OperationDescription operation in endpoint.Contract.Operations)
                operation.Behaviors.Add(new Formatter(operation));
            endpoint.Behaviors.Add(new RelatesToInspector());
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentCalls = 1000, MaxConcurrentSessions = 1000 });
            host.Open();
            Console.WriteLine("KBpParfvWCF listening on " + address);
            Console.In.ReadToEnd();
            host.Close();
        }
    }

    // Mono's formatter ignores [ServiceKnownType]: this one reads and writes each part knowing object[].
    class Formatter : IOperationBehavior, IDispatchMessageFormatter
    {
        readonly OperationDescription operation;

        public Formatter(OperationDescription operation)
        {
            this.operation = operation;
        }

        static DataContractSerializer Serializer(MessagePartDescription part)
        {
            return new DataContractSerializer(part.Type, part.Name, part.Namespace, new[] { typeof(object[]) });
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            XmlDictionaryReader reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement();
            foreach (MessagePartDescription part in operation.Messages[0].Body.Parts)
                parameters[part.Index] = Serializer(part).ReadObject(reader);
        }

        public Message SerializeReply(MessageVersion version, object[] parameters, object result)
        {
            return Message.CreateMessage(version, operation.Messages[1].Action, new Body(operation.Messages[1].Body, parameters, result));
        }

        class Body : BodyWriter
        {
            readonly MessageBodyDescription description;
            readonly object[] parameters;
            readonly object result;

            public Body(MessageBodyDescription description, object[] parameters, object result) : base(true)
            {
                this.description = description;
                this.parameters = parameters;
                this.result = result;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(description.WrapperName, description.WrapperNamespace);
                if (description.ReturnValue != null && description.ReturnValue.Type != typeof(void))
                    Serializer(description.ReturnValue).WriteObject(writer, result);
                foreach (MessagePartDescription part in description.Parts)
                    Serializer(part).WriteObject(writer, parameters[part.Index]);
                writer.WriteEndElement();
            }
        }

        public void ApplyDispatchBehavior(OperationDescription description, DispatchOperation dispatch)
        {
            dispatch.Formatter = this;
        }

        public void AddBindingParameters(OperationDescription description, BindingParameterCollection parameters) { }
        public void ApplyClientBehavior(OperationDescription description, ClientOperation proxy) { }
        public void Validate(OperationDescription description) { }
    }

    // Mono's fault replies carry no RelatesTo, without which the client never matches them to its request.
    class RelatesToInspector : IEndpointBehavior, IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return request.Headers.MessageId;
        }

        public void BeforeSendReply(ref Message reply, object messageId)
        {
            if (reply.Headers.RelatesTo == null)
                reply.Headers.RelatesTo = (UniqueId)messageId;
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher dispatcher)
        {
            dispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection parameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime runtime) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }
}
