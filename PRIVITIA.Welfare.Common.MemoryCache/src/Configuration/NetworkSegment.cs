/*
 * A named group of host names that can be read from XML and compared by value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.MemoryCache.Configuration
{
    public class NetworkSegment
    {
        public NetworkSegment()
        {
            this.Hosts = new List<string>();
        }

        public string Name { get; set; }

        [XmlArray("Hosts")]
        [XmlArrayItem("Host", typeof(string))]
        public List<string> Hosts { get; set; }

        public override bool Equals(object obj)
        {
            NetworkSegment networkSegment = obj as NetworkSegment;
            if (networkSegment == null)
            {
                return false;
            }
            // Equal only with the same name and the same hosts in the same order.
            bool result = this.Name == networkSegment.Name && this.Hosts.Count == networkSegment.Hosts.Count;
            for (int i = 0; i < this.Hosts.Count; i++)
            {
                result = (result && this.Hosts[i] == networkSegment.Hosts[i]);
            }
            return result;
        }

        public override int GetHashCode()
        {
            // Host hashes are summed, so order does not matter here; equal segments still hash
            // alike, and a null name counts as empty.
            return (this.Name ?? "").GetHashCode() + this.Hosts.Sum((string host) => host.GetHashCode());
        }
    }
}
