// Stand-in for the application server: hosts IKEdRmetiWCF under Mono on
// net.tcp://localhost:PORT/IKEdRmetiWCF, one AppServerService per session, until killed; an
// optional second argument is the milliseconds each call after login waits.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using KEdRmetiBD.ServiceReference;

namespace AppServer
{
	/// <summary>
	/// Mono's server ignores [ServiceKnownType(typeof(object[]))], so each serializer it makes is
	/// given that known type here.
	/// </summary>
	class ObjectArraySerializerBehavior : DataContractSerializerOperationBehavior
	{
		public ObjectArraySerializerBehavior(OperationDescription operation) : base(operation)
		{
		}

		public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
		{
			return new DataContractSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
		}

		public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
		{
			return new DataContractSerializer(type, name, ns, new List<Type>(knownTypes) { typeof(object[]) });
		}
	}

	/// <summary>
	/// A FaultException sent by Mono's server does not reach a .NET client as a fault, so every
	/// error is sent as a SOAP fault message built here, carrying the error's text.
	/// </summary>
	class FaultBehavior : IServiceBehavior, IErrorHandler
	{
		public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
			foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
				dispatcher.ErrorHandlers.Add(this);
		}

		public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
		{
		}

		public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
		}

		public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
		{
			fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), new FaultReason(error.Message)), "http://www.w3.org/2005/08/addressing/soap/fault");
			fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
		}

		public bool HandleError(Exception error)
		{
			return true;
		}
	}

	static class Program
	{
		static void Main(string[] args)
		{
			AppServerService.Delay = args.Length > 1 ? int.Parse(args[1]) : 0;
			ServiceHost host = new ServiceHost(typeof(AppServerService));
			ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKEdRmetiWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/IKEdRmetiWCF");
			foreach (OperationDescription operation in endpoint.Contract.Operations)
			{
				operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
				operation.Behaviors.Add(new ObjectArraySerializerBehavior(operation));
			}
			host.Description.Behaviors.Add(new FaultBehavior());
			host.Open();
			Console.WriteLine("Listening on " + endpoint.Address);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
