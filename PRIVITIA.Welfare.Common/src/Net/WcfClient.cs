/*
 * Holds a WCF channel; disposing closes the channel, or aborts it when it is faulted or the close
 * fails.
 */
using System;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Net
{
    public class WcfClient<T> : IWcfClient<T>
    {
        public WcfClient(T channel)
        {
            Channel = channel;
        }

        public T Channel { get; private set; }

        public void Dispose()
        {
            ICommunicationObject communicationObject = Channel as ICommunicationObject;
            if (communicationObject == null) return;
            try
            {
                if (communicationObject.State == CommunicationState.Faulted)
                    communicationObject.Abort();
                else
                    communicationObject.Close();
            }
            catch (CommunicationException)
            {
                communicationObject.Abort();
            }
            catch (TimeoutException)
            {
                communicationObject.Abort();
            }
        }
    }
}
