/*
 * Flag set of optional deploy steps that combine bitwise: All = 1 | 2 | 4 = 7 holds every step,
 * and None = 0 holds none.
 */
using System;

namespace WE.Deploy.Entities
{
    [Flags]
    public enum DeployFeature
    {
        None = 0,
        DeployMetaScript = 1 << 0,
        DeployPowerShellScript = 1 << 1,
        DeployAdditionalDependencies = 1 << 2,
        All = DeployMetaScript | DeployPowerShellScript | DeployAdditionalDependencies,
    }
}
