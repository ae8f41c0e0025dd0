/*
 * Maps each supported business unit to the subsystem of the same name, so subsystem-keyed
 * installation settings can be looked up for it.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public static class BusinessUnitExtensions
    {
        /// <summary>
        /// Nine units map one to one; any other BusinessUnit value throws NotSupportedException
        /// with the unit named in the message.
        /// </summary>
        public static SubSystem ConvertToSubSystem(this BusinessUnit businessUnit)
        {
            switch (businessUnit)
            {
                case BusinessUnit.Lifecare:
                    return SubSystem.Lifecare;
                case BusinessUnit.Combine:
                    return SubSystem.Combine;
                case BusinessUnit.Messenger:
                    return SubSystem.Messenger;
                case BusinessUnit.Reminder:
                    return SubSystem.Reminder;
                case BusinessUnit.BsmServer:
                    return SubSystem.BsmServer;
                case BusinessUnit.BsmWeb:
                    return SubSystem.BsmWeb;
                case BusinessUnit.Xcab:
                    return SubSystem.Xcab;
                case BusinessUnit.Schema:
                    return SubSystem.Schema;
                case BusinessUnit.Velletec:
                    return SubSystem.Velletec;
                default:
                    throw new NotSupportedException($"BusinessUnit {businessUnit} not supported.");
            }
        }
    }
}
