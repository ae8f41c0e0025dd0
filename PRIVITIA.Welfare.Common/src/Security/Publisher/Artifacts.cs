/*
 * A process-wide store shared by every Publisher: one static ArtifactCollection with a single lock
 * around each add, lookup and purge, so request code and the cleaner thread never touch the
 * Hashtable at the same time.
 */
namespace PRIVITIA.Welfare.Common.Security.Publisher
{
    public static class Artifacts
    {
        private static ArtifactCollection _artifactCollection = new ArtifactCollection();
        private static object _lock = new object();

        public static void Add(PublishRequest request, string artifact)
        { // Add an element
            lock (_lock)
            {
                _artifactCollection.Add(request, artifact);
            }
        }

        public static PublishRequest Get(string artifact, string uri, bool remove)
        { // fetch an element, remove it if asked for.
            lock (_lock)
            {
                // Lookup and optional removal happen under one lock, so when remove is set the
                // entry is gone before any other caller can fetch it, which makes the artifact
                // single-use.
                PublishRequest request = _artifactCollection.Get(artifact, uri);
                if (remove)
                {
                    _artifactCollection.Remove(artifact);
                }
                return request;
            }
        }

        public static PublishRequest Get(string artifact, bool remove)
        { // fetch an element, remove it if asked for.
            return Get(artifact, string.Empty, remove);
        }

        public static void RemoveNonActive()
        { // remove non-active elements (by expiration)
            lock (_lock)
            {
                _artifactCollection.RemoveNonActive();
            }
        }
    }
}
