using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Opens a session channel to the application server at the host and port given, with the
	/// contract's name as the endpoint's path.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string host, string port)
		{
			Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
				new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name)).CreateChannel();
		}
	}
}
