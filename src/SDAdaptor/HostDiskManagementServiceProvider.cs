/*
 * Asks a host's admin service for its disks over a net.tcp channel and returns the reply
 * unchanged.
 */
using SnapDrive.Nsf.Common.Logging;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Proxy;

namespace SnapDrive.Nsf.Core.SDAdaptor
{
    public class HostDiskManagementServiceProvider
    {
        /// <summary>
        /// {0} and {1} are slots for host and port; the template is passed to
        /// SdProxyFactory.GetAdminProxy together with the host and port 808.
        /// </summary>
        private const string ChannelBuilder = "net.tcp://{0}:{1}/SnapDrive/SDAdmin/v_10";

        public GetDisksResponse GetDisks(GetDisksRequest request)
        {
            try
            {
                NsfLogger.LogBeginFunction();
                using (SdChannel<SDAdmin_v10Channel> sdProxy = SdProxyFactory.GetAdminProxy(request.Host, 808, ChannelBuilder))
                {
                    NsfLogger.LogInfo(string.Format("Calling legacy API to get the disks of {0}", request.Host));
                    // Returning inside using disposes the channel after the call completes or
                    // throws, and LogEndFunction runs after that.
                    return sdProxy.Proxy.SDAdminGetDisks(request);
                }
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }
        }
    }
}
