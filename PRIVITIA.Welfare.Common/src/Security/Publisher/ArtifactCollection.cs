/*
 * Holds published requests in a Hashtable keyed by artifact string and enforces each request's
 * validity window on lookup. It takes no locks itself; Artifacts wraps every call in one.
 */
using System.Collections;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Security.Publisher
{
    public class ArtifactCollection
    {
        protected Hashtable _list;

        protected Hashtable List { get { return _list; } }

        public ArtifactCollection()
        {
            _list = new Hashtable();
        }

        public void Add(PublishRequest request, string artifact)
        {
            ArtifactCollectionItem item = new ArtifactCollectionItem(artifact, request);
            _list.Add(item.Artifact, item); // exception will be thrown if already exist...
        }

        /// <summary>
        /// Returns the request only while now lies within NotBefore and NotOnOrAfter, and returns
        /// null for an unknown key because the Hashtable indexer gives null for a missing key. For
        /// example, with a window of 10:00 to 10:05, a read at 09:59 returns null but keeps the
        /// entry, while a read at 10:06 removes the entry and returns null.
        /// </summary>
        public PublishRequest Get(string artifact, string uri)
        {
            ArtifactCollectionItem item = (ArtifactCollectionItem)_list[artifact];
            if (item != null)
            {
                // A single timestamp feeds both checks, so the removal and the null result always
                // agree.
                System.DateTime now = System.DateTime.Now;
                if (item.Request.NotOnOrAfter < now)
                { // if expired, remove artifact, return null.
                    Remove(artifact);
                }
                if ((item.Request.NotBefore > now) ||
                    (item.Request.NotOnOrAfter < now))
                { // enforces validity period
                    // exist, but may not yet be valid (NotBefore) or became invalid (NotOnOrAfter).
                    item = null;
                }
            }
            if (item == null)
            {
                return null;
            }
            return item.Request;
        }

        public bool Remove(string artifact)
        {
            _list.Remove(artifact);
            return true;
        }

        public void RemoveNonActive()
        {
            // Expired items are gathered first and removed after the loop, because a Hashtable
            // cannot be changed while its Values are being enumerated.
            ArrayList removeList = new ArrayList();
            System.DateTime now = System.DateTime.Now;
            foreach (ArtifactCollectionItem item in _list.Values)
            {
                if (item.Request.NotOnOrAfter < now)
                { // if expired, add artifact to removal list.
                    removeList.Add(item);
                }
            }
            foreach (ArtifactCollectionItem remove in removeList)
            {
                Remove(remove.Artifact);
            }
        }


    }
}
