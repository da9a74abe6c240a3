namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel to the remote app server: valueA is its host and port ("localhost:8523"),
    /// valueB the service's name. The contract requires sessions, so the binding is net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string valueA, string valueB)
        {
            System.ServiceModel.ChannelFactory<T> factory = new System.ServiceModel.ChannelFactory<T>(
                new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None),
                new System.ServiceModel.EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            this.channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return this.channel; }
        }
    }
}
