using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Opens a session channel to the application server: valueA is its host and valueB its port,
	/// and the contract's name is the endpoint's path.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string valueA, string valueB)
		{
			Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
				new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name)).CreateChannel();
		}
	}
}
