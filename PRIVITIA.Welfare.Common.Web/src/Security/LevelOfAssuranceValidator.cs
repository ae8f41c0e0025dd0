/*
 * Checks an assurance level against path rules. Each rule pairs a UriFilter with a minimum level
 * from 1 to 4. A URI passes only if every rule whose filter's isValid returns true for it requires
 * a level no higher than the given one. With no rules, every URI passes.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class LevelOfAssuranceValidator
    {
        private List<Policy> permission = new List<Policy>();

        private class Policy
        {
            private UriFilter path;
            private int level;

            public Policy(string path, int level)
            {
                this.path = new UriFilter(path);
                this.level = level;
            }

            public bool IsValid(string uri, int level)
            {
                // Example: a rule of level 3 whose filter accepts the URI rejects level 2 and
                // allows levels 3 and 4. A rule whose filter rejects the URI never blocks.
                if (!path.isValid(uri) || this.level <= level)
                    return true;
                return false;
            }
        }

        public void AddRule(string path, int level)
        {
            // The 1 to 4 range is enforced only here, not in Policy.
            if (level < 1 || level > 4)
                throw new System.ArgumentException("Not allowed assurance level, must be an value between 1-4");
            permission.Add(new Policy(path, level));
        }

        public bool IsValid(string uri, int level)
        {
            foreach (Policy policy in permission)
            {
                if (!policy.IsValid(uri, level))
                    return false;
            }
            return true;
        }
    }
}
