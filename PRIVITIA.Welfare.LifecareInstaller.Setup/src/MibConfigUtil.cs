/*
 * Copies a MIB configuration graph into newly constructed objects. The top-level Map copies port
 * intervals and modules one by one through the other overloads, and each module copies its port
 * listeners into a new list. Every Map overload builds fresh instances and does not reuse the
 * source objects.
 */
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using MibModule = PRIVITIA.Welfare.LifecareInstaller.Setup.Entities.MibModule;
using MibPortInterval = PRIVITIA.Welfare.LifecareInstaller.Setup.Entities.MibPortInterval;
using MibPortListener = PRIVITIA.Welfare.LifecareInstaller.Setup.Entities.MibPortListener;
using OldMibConfig = PRIVITIA.Welfare.LifecareInstaller.Setup.Entities.MibConfig;
using OldMibModule = PRIVITIA.Welfare.LifecareInstaller.Setup.Entities.MibModule;
using OldMibPortInterval = PRIVITIA.Welfare.LifecareInstaller.Setup.Entities.MibPortInterval;
using OldMibPortListener = PRIVITIA.Welfare.LifecareInstaller.Setup.Entities.MibPortListener;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class MibConfigUtil
    {
        public static MibConfig Map(OldMibConfig oldConfig)
        {
            var mibConfig = new MibConfig();

            foreach (var oldPortInterval in oldConfig.PortIntervals)
            {
                mibConfig.PortIntervals.Add(Map(oldPortInterval));
            }

            foreach (var oldModule in oldConfig.Modules)
            {
                mibConfig.Modules.Add(Map(oldModule));
            }

            return mibConfig;
        }

        public static MibPortInterval Map(OldMibPortInterval oldPortInterval)
        {
            return new MibPortInterval
            {
                Name = oldPortInterval.Name,
                Min = oldPortInterval.Min,
                Max = oldPortInterval.Max
            };
        }

        /// <summary>
        /// Name, Type and Filter each take the plain property, or the matching ...Attribute
        /// property when that is null.
        /// </summary>
        public static MibModule Map(OldMibModule oldModule)
        {
            return new MibModule
            {
                Name = oldModule.Name ?? oldModule.NameAttribute,
                Type = oldModule.Type ?? oldModule.TypeAttribute,
                Filter = oldModule.Filter ?? oldModule.FilterAttribute,
                PortListeners = oldModule.PortListeners.Select(Map).ToList()
            };
        }

        public static MibPortListener Map(OldMibPortListener oldPortListener)
        {
            return new MibPortListener
            {
                Type = oldPortListener.Type,
                Port = oldPortListener.Port
            };
        }
    }
}
