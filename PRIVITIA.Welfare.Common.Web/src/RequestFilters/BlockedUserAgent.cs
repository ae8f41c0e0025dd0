/*
 * Describes browser versions to block and decides whether a parsed user agent falls under a block
 * entry. An entry acts as an upper bound: an agent of the same family is blocked when its version
 * is at or below the entry's. Versions are compared major, then minor, then patch, numerically
 * where both sides parse as integers. RequestFiltersConfiguration is the XML-serialized settings
 * object that holds the redirect target and the list of entries.
 */
using System.Linq;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Web.RequestFilters
{
    public class BlockedUserAgent
    {
        public string Family { get; set; }

        public string Major { get; set; }
        public string Minor { get; set; }
        public string Patch { get; set; }

        public BlockedUserAgent()
        {
        }

        /// <summary>
        /// A null source leaves every property null, so the result has no family and is never
        /// blocked.
        /// </summary>
        public BlockedUserAgent(UAParser.UserAgent createdFrom)
        {
            if (createdFrom.IsNull())
                return;

            Family = createdFrom.Family;
            Major = createdFrom.Major;
            Minor = createdFrom.Minor;
            Patch = createdFrom.Patch;
        }

        public bool Equals(UAParser.UserAgent other)
        {
            return Equals(new BlockedUserAgent(other));
        }

        /// <summary>
        /// Exact match of all four strings using ordinal equality, so '1' and '01' differ.
        /// </summary>
        public bool Equals(BlockedUserAgent other)
        {
            if (other.IsNull())
                return false;

            return Family == other.Family &&
                   Major == other.Major &&
                   Minor == other.Minor &&
                   Patch == other.Patch;
        }

        /// <summary>
        /// Example with entry Chrome 70.0.0: an agent at 69.x is blocked at this level, 71.x is
        /// not, and 70 defers to the minor comparison.
        /// </summary>
        private bool ShouldBeBlockedFromMajor(BlockedUserAgent other)
        {
            if (Major.IsNullOrEmpty() || other.Major.IsNullOrEmpty())
                return true; //if we don't have version data we don't allow connection

            int thisMajorAsNumber, otherMajorAsNumber;
            if (int.TryParse(Major, out thisMajorAsNumber) && int.TryParse(other.Major, out otherMajorAsNumber))
            {
                if (thisMajorAsNumber > otherMajorAsNumber)
                    return false;

                if (thisMajorAsNumber == otherMajorAsNumber)
                    return ShouldBeBlockedFromMinor(other);

                if (thisMajorAsNumber <= otherMajorAsNumber)
                    return true;
            }

            // Reached when either major is not an integer: only an identical string defers to the
            // minor check, and anything else is not blocked.
            return Major.Equals(other.Major) && ShouldBeBlockedFromMinor(other);
        }

        private bool ShouldBeBlockedFromMinor(BlockedUserAgent other)
        {
            if (Minor.IsNullOrEmpty() || other.Minor.IsNullOrEmpty())
            {
                return true; //if we don't have version data we don't allow connection
            }

            int thisMinorAsNumber, otherMinorAsNumber;
            if (int.TryParse(Minor, out thisMinorAsNumber) && int.TryParse(other.Minor, out otherMinorAsNumber))
            {
                if (thisMinorAsNumber > otherMinorAsNumber)
                    return false;

                if (thisMinorAsNumber == otherMinorAsNumber)
                    return ShouldBeBlockedFromPatch(other);

                if (thisMinorAsNumber <= otherMinorAsNumber)
                    return true;
            }

            return Minor.Equals(other.Minor) && ShouldBeBlockedFromPatch(other);
        }

        private bool ShouldBeBlockedFromPatch(BlockedUserAgent other)
        {
            if (Patch.IsNullOrEmpty() || other.Patch.IsNullOrEmpty())
                return true; //if we don't have version data we don't allow connection

            int thisPatchAsNumber, otherPatchAsNumber;
            if (int.TryParse(Patch, out thisPatchAsNumber) && int.TryParse(other.Patch, out otherPatchAsNumber))
            {
                if (thisPatchAsNumber > otherPatchAsNumber)
                    return false;

                if (thisPatchAsNumber <= otherPatchAsNumber)
                    return true;
            }

            // Non-numeric patches block only on an exact string match. With numbers, equal patches
            // block, so an agent at exactly the entry's version is blocked.
            return Patch.Equals(other.Patch);
        }

        public bool ShouldBeBlockedBy(BlockedUserAgentList list)
        {
            // A missing or empty list blocks nothing; otherwise one matching entry is enough.
            if (list.IsNullOrEmpty())
                return false;

            return list.Any(ShouldBeBlockedBy);
        }

        //returns true if this user agent is blocked by the 'other' filter entry
        public bool ShouldBeBlockedBy(BlockedUserAgent other)
        {
            // A missing family on either side means no match, whereas a missing version part does
            // block.
            if (Family.IsNullOrEmpty() || other.Family.IsNullOrEmpty())
                return false;

            // The family comparison is case-sensitive.
            return Family.Equals(other.Family) &&
                   ShouldBeBlockedFromMajor(other);
        }

        public bool ShouldBeBlockedBy(UAParser.UserAgent other)
        {
            return ShouldBeBlockedBy(new BlockedUserAgent(other));
        }
    }

    /// <summary>
    /// The constructor starts with an empty list rather than null.
    /// </summary>
    public class RequestFiltersConfiguration
    {
        public string RedirectUrl { get; set; }

        /// <summary>
        /// In XML the list element is named BlockedUserAgentList and each item is named
        /// BlockedUserAgent.
        /// </summary>
        [XmlArray("BlockedUserAgentList")] [XmlArrayItem("BlockedUserAgent", typeof(BlockedUserAgent))]
        public BlockedUserAgentList BlockedUserAgentList { get; set; }

        public RequestFiltersConfiguration()
        {
            BlockedUserAgentList = new BlockedUserAgentList();
        }
    }
}
