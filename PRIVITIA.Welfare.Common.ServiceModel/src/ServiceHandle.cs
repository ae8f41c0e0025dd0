/*
 * Holds a service proxy for a using block: disposing the handle closes the proxy (aborting it
 * when it is faulted or the close fails), or disposes it when it is no WCF channel.
 */
using System;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class ServiceHandle<T> : IServiceHandle<T>
    {
        public ServiceHandle(T service)
        {
            Service = service;
        }

        public T Service { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            var communicationObject = Service as ICommunicationObject;
            if (communicationObject == null)
            {
                (Service as IDisposable)?.Dispose();
                return;
            }
            try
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
            catch (Exception)
            {
                communicationObject.Abort();
            }
        }
    }

    internal class Service<T> : ServiceHandle<T>, IStatisticsService<T>
    {
        public Service(T channel)
            : base(channel)
        {
        }

        public T Channel
        {
            get { return Service; }
        }
    }
}
