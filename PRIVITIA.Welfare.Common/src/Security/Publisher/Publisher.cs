/*
 * Issues artifacts and later resolves them. Publishing wraps data, type, validity window and
 * target URL into a request, stores it in the shared Artifacts store under a new key, and returns
 * a redirect URL carrying that key. The receiving side then calls ResolveArtifact to get the data
 * back as an Assertion.
 */
using System;

namespace PRIVITIA.Welfare.Common.Security.Publisher
{
    public class Publisher
    {
        public Challange Challange { get { return new Challange(); } }

        public Publisher()
        {
            // Every construction calls StartCleaner, but the purge thread starts only the first
            // time.
            ArtifactCleaner.Instance.StartCleaner();
        }

        protected PublishResponse Publish(PublishRequest request)
        {
            string artifact = Challange.GenerateKey();
            PublishResponse response = new PublishResponse();
            response.Artifact = artifact;
            // An existing query string gets the key appended with an ampersand, otherwise with a
            // question mark; for example, a.aspx?x=1 becomes a.aspx?x=1&artifact=K, and a.aspx
            // becomes a.aspx?artifact=K.
            if (request.URL.IndexOf("?") > 0)
            {
                response.RedirectURL = request.URL + "&artifact=" + artifact;
            }
            else
            {
                response.RedirectURL = request.URL + "?artifact=" + artifact;
            }
            Artifacts.Add(request, artifact);
            return response;
        }

        public PublishResponse Publish(string data, string dataType, DateTime notBefore, DateTime notOnOrAfter, string url)
        {
            PublishRequest request = new PublishRequest();

            request.Data = data;
            request.DataType = dataType;
            request.NotBefore = notBefore;
            request.NotOnOrAfter = notOnOrAfter;
            request.URL = url;

            return Publish(request);
        }

        public string PublishEx(string data, string dataType, DateTime notBefore, DateTime notOnOrAfter, string url)
        {
            PublishResponse response = Publish(data, dataType, notBefore, notOnOrAfter, url);
            return response.Artifact;
        }

        public Assertion ResolveArtifact(string artifact, string uri, bool remove)
        {
            PublishRequest request = Artifacts.Get(artifact, uri, remove);

            // A null result covers unknown, expired and not-yet-valid artifacts alike, so callers
            // cannot tell these cases apart.
            if (request != null)
                return request.ToAssertion();

            return null;
        }
    }
}
