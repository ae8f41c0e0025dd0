/*
 * Roles an artifact can target, with Unknown = 0 as the default value. This is a separate type
 * from PRIVITIA.Welfare.Common.Data.Configuration.ArtifactRole, which some files alias to the same
 * name.
 */
using System;

namespace WE.Deploy.Entities
{
    // ReSharper disable once InconsistentNaming
    public enum ArtifactRole
    {
        Unknown = 0,
        Core = 1,
        Private = 2,
        Intranet = 3,
        Public = 4,
        /// <summary>
        /// PAAS and Compute are marked Obsolete, so any code that uses them is flagged.
        /// </summary>
        [Obsolete] PAAS = 5,
        [Obsolete] Compute = 6,
        WSB = 7,
        All = 8
    }
}
