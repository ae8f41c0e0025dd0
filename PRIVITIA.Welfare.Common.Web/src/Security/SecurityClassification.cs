/*
 * Holds one integer clearance level and compares clearances by that number alone. The level comes
 * either from a named level mapped to a fixed number or from the sum of a method type and a
 * network type. All comparison operators, Equals and GetHashCode read only that integer, so two
 * instances built in different ways are equal when their levels match.
 */
using System;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class SecurityClassification
    {
        private int m_methodType;
        private int m_netType;
        private int m_ClassificationLevel;

        /// <summary>
        /// Gets Securitylevel.
        /// </summary>
        public int ClassificationLevel
        {
            get { return m_ClassificationLevel; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="securityLevel">User securitylevel.</param>
        public SecurityClassification(String securityLevel)
        {
            // Names are matched ignoring case and each maps one step up: level1 gives 2, level2
            // gives 3 and level3 gives 4. Any other name throws, so a Zone cannot be built with an
            // unrecognized level.
            if (securityLevel.Equals("level1",StringComparison.OrdinalIgnoreCase))
            {
                m_ClassificationLevel = 2;
            }
            else if (securityLevel.Equals("level2", StringComparison.OrdinalIgnoreCase))
            {
                m_ClassificationLevel = 3;
            }
            else if (securityLevel.Equals("level3", StringComparison.OrdinalIgnoreCase))
            {
                m_ClassificationLevel = 4;
            }
            else
            {
                throw new System.ApplicationException("Unknown securitylevel.");
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecurityClassification(int methodType, int netType)
        {
            // These two fields are read only by calculateLevel; the named-level constructor leaves
            // both at zero.
            this.m_methodType = methodType;
            this.m_netType = netType;
            
            calculateLevel();
        }

        /// <summary>
        /// A lower or equal level passes. Zone.isValid puts the zone's requirement on the left, so
        /// a required 3 is met by a caller at 3 or 4.
        /// </summary>
        public static bool operator <=(SecurityClassification x, SecurityClassification y)
        {
            if (x.ClassificationLevel > y.ClassificationLevel)
            {
                return false;
            }
            return true;
        }

        public static bool operator >=(SecurityClassification x, SecurityClassification y)
        {
            if (x.ClassificationLevel < y.ClassificationLevel)
            {
                return false;
            }
            return true;
        }

        public static bool operator ==(SecurityClassification x, SecurityClassification y)
        {
            if (x.ClassificationLevel != y.ClassificationLevel)
            {
                return false;
            }
            return true;
        }

        public static bool operator !=(SecurityClassification x, SecurityClassification y)
        {
            if (x.ClassificationLevel == y.ClassificationLevel)
            {
                return false;
            }
            return true;
        }

        public override bool Equals(object o)
        {
            SecurityClassification sc = (SecurityClassification)o;

            return ClassificationLevel == sc.ClassificationLevel;
        }

        /// <summary>
        /// Returning the level keeps hash codes consistent with Equals, which also compares only
        /// the level.
        /// </summary>
        public override int GetHashCode()
        {
            return m_ClassificationLevel;
        }

        /// <summary>
        /// Calculate the level.
        /// </summary>
        private void calculateLevel()
        {
            // Example: method type 1 and network type 2 give level 3, which equals named level2.
            m_ClassificationLevel = m_netType + m_methodType;
        }
    }
}
