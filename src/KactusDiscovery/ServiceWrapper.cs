namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel to the remote app server: server is its host and port ("localhost:8523"),
    /// service the service's name. The contract requires sessions, so the binding is net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string server, string service)
        {
            System.ServiceModel.ChannelFactory<T> factory = new System.ServiceModel.ChannelFactory<T>(
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                new System.ServiceModel.EndpointAddress("net.tcp://" + server + "/" + service));
            this.channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return this.channel; }
        }
    }
}
