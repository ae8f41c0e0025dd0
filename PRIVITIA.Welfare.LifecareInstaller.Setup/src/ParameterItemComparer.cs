/*
 * Two parameter items are equal when key, value and error all match. The constant hash puts every
 * item in one bucket, so Equals alone decides.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class ParameterItemComparer : IEqualityComparer<ParameterItem>
    {
        public bool Equals(ParameterItem x, ParameterItem y)
        {
            return x.Key.Equals(y.Key) && x.Value.Equals(y.Value) && x.Error.Equals(y.Error);
        }

        public int GetHashCode(ParameterItem obj)
        {
            return 0;
        }
    }
}
