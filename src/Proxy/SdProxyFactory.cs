/*
 * Builds a client channel for the SDAdmin_v10 contract over net.tcp with transport security and no
 * client credential. The endpoint address is channelBuilder formatted with host as {0} and port as
 * {1}.
 */
using System.ServiceModel;

namespace SnapDrive.Proxy
{
    public static class SdProxyFactory
    {
        public static SdChannel<SDAdmin_v10Channel> GetAdminProxy(string host, int port, string channelBuilder)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            EndpointAddress address = new EndpointAddress(string.Format(channelBuilder, host, port));
            return new SdChannel<SDAdmin_v10Channel>(new ChannelFactory<SDAdmin_v10Channel>(binding, address));
        }
    }
}
