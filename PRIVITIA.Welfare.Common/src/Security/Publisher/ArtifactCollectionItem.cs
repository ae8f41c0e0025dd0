/*
 * Pairs an artifact string with its request. Both are set once in the constructor and only read
 * afterwards, and the artifact doubles as the collection's key.
 */
namespace PRIVITIA.Welfare.Common.Security.Publisher
{
    public class ArtifactCollectionItem
    {
        protected string _artifact;
        protected PublishRequest _request;

        public string Artifact { get { return _artifact; } }
        public PublishRequest Request { get { return _request; } }

        public ArtifactCollectionItem(string artifact, PublishRequest request)
        {
            _artifact = artifact;
            _request = request;
        }
    }
}
