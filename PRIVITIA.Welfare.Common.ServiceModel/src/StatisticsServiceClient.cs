/*
 * Sends statistics for an identity to a SOAP statistics storage service configured per domain.
 * HasStatisticsService and GetServiceClient read the same Common.Web.IDP.StatisticsStorageUri
 * setting for the client's domain. StoreStatistics creates an artifact for the identity, wraps it
 * with the user info in a request, and sends it through a channel built for that URI, picking an
 * HTTPS or HTTP binary binding by scheme.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class StatisticsServiceClient : IStatisticsServiceClient
    {
        private readonly string _domainId;

        public StatisticsServiceClient(string domainId)
        {
            _domainId = domainId;
        }

        public bool HasStatisticsService ()
        {
            Uri serviceUri;
            return ConfigurationManager.GetReader(_domainId).TryReadUri("Common.Web.IDP.StatisticsStorageUri", out serviceUri);
        }

        /// <summary>
        /// A new ArtifactService and a new channel are created on every call, and the UI culture
        /// sent is fixed.
        /// </summary>
        public void StoreStatistics(string identityKey, Dictionary<string, string> userInfo)
        {
            var artifactService = new ArtifactService(_domainId);
            var artifact = artifactService.CreateArtifact(identityKey);
            var request = new StoreStatisticsRequest
            {
                ArtifactData = new ServiceModel.Security.ArtifactData
                    {
                        Artifact = artifact,
                        UICulture = "SV-se"
                    },
                    UserInfo = userInfo
            };
            using (var service = GetServiceClient())
            {
                service.Channel.StoreStatistics(request);
            }
        }

        private IStatisticsService<IIDPStatisticsStorage> GetServiceClient()
        {
            Uri serviceUri;
            // Returns null when TryReadUri fails, the same case in which HasStatisticsService
            // returns false.
            if (!ConfigurationManager.GetReader(_domainId).TryReadUri("Common.Web.IDP.StatisticsStorageUri", out serviceUri))
            {
                return null;
            }
            System.ServiceModel.ChannelFactory<IIDPStatisticsStorage> factory = new System.ServiceModel.ChannelFactory<IIDPStatisticsStorage>(GetBinding(serviceUri), new System.ServiceModel.EndpointAddress(serviceUri));
            // The factory is closed from the channel's Closed event, so the factory lives as long
            // as its channel.
            IIDPStatisticsStorage channel = factory.CreateChannel();
            ((ICommunicationObject)channel).Closed += (sender, args) => factory.Close();
            return new Service<IIDPStatisticsStorage>(channel);
        }

        private static Binding GetBinding(Uri uri)
        {
            // An https URI gets the HTTPS binding, and every other scheme gets the plain HTTP one.
            if(uri.Scheme == Uri.UriSchemeHttps)
            {
                return new BasicHttpsBinaryBinding();
            }
            return new BasicHttpBinaryBinding();
        }
    }
}
