/*
 * Sends one HTTP request with the current user's credentials to the meta service address and logs
 * the status that comes back. Any HTTP response counts as success, error statuses included. Only a
 * failure to get a response at all, such as a timeout or a refused connection, stops the
 * installation with an ActionException.
 */
using System;
using System.Net;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>After the installation, checks that the meta service endpoint the parameters name answers.</summary>
    public class DiagnoseEndpointsAction : BaseAction, IAction
    {
        public DiagnoseEndpointsAction(IInstallContext installContext) : base(installContext)
        {
        }

        public string Description => "Diagnosing endpoints";

        public bool ShouldBeAdded() => true;

        protected override void Run()
        {
            var metaServiceUri = InstallationParameters.MetaServiceUri();
            // With no address configured there is nothing to check, and the action succeeds.
            if (string.IsNullOrEmpty(metaServiceUri))
            {
                return;
            }

            var request = (HttpWebRequest)WebRequest.Create(metaServiceUri);
            request.UseDefaultCredentials = true;
            // The timeout is in milliseconds, so 60000 gives the service one minute to answer.
            request.Timeout = 60000;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Log.TraceMsg(LogEventType.Information, "{0} answered {1}", metaServiceUri, response.StatusCode);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                // the endpoint answers; a status such as 401 or 404 on its root is no failure of the service
                Log.TraceMsg(LogEventType.Information, "{0} answered {1}", metaServiceUri, response.StatusCode);
            }
            catch (Exception e)
            {
                // The caught exception is kept as the inner exception, and its message is added to
                // the text.
                throw new ActionException($"The endpoint {metaServiceUri} does not answer: {e.Message}", e);
            }
        }
    }
}
