/*
 * Owns a WCF channel factory and one proxy created from it at construction. Dispose closes both,
 * the proxy first and then the factory.
 */
using System;
using System.ServiceModel;

namespace SnapDrive.Proxy
{
    public class SdChannel<T> : IDisposable where T : class, IClientChannel
    {
        private readonly ChannelFactory<T> channelFactory;

        public SdChannel(ChannelFactory<T> channelFactory)
        {
            this.channelFactory = channelFactory;
            Proxy = channelFactory.CreateChannel();
        }

        public T Proxy
        {
            get;
            private set;
        }

        public void Dispose()
        {
            Close(Proxy);
            Close(channelFactory);
        }

        /// <summary>
        /// A faulted communication object throws if closed gracefully, so it is aborted instead;
        /// otherwise Close performs the normal shutdown.
        /// </summary>
        private static void Close(ICommunicationObject communicationObject)
        {
            if (communicationObject.State == CommunicationState.Faulted)
            {
                communicationObject.Abort();
            }
            else
            {
                communicationObject.Close();
            }
        }
    }
}
