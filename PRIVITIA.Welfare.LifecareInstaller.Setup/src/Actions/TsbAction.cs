using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Stops the running TSS broker services of a subsystem (those whose name starts with one of the filters)
    /// before its files are replaced, remembering them, and starts the remembered ones again afterwards.
    /// </summary>
    public class TsbAction : ServiceBaseAction
    {
        private readonly List<TnsServerInfo> _stoppedBrokers;
        private readonly ServiceHandlingType _serviceHandlingType;
        private readonly string[] _filter;

        public TsbAction(IInstallContext installContext, List<TnsServerInfo> stoppedBrokers, ServiceHandlingType serviceHandlingType, string[] filter)
            : base(installContext)
        {
            _stoppedBrokers = stoppedBrokers;
            _serviceHandlingType = serviceHandlingType;
            _filter = filter ?? Array.Empty<string>();
        }

        public override string Description => _serviceHandlingType == ServiceHandlingType.Stop ? "Stopping brokers" : "Starting brokers";

        public override bool ShouldBeAdded() => _serviceHandlingType == ServiceHandlingType.Stop || _serviceHandlingType == ServiceHandlingType.Start;

        protected override void Run()
        {
            if (_serviceHandlingType == ServiceHandlingType.Stop)
            {
                foreach (var service in ServiceController.GetServices().Where(s => s.Status == ServiceControllerStatus.Running))
                {
                    var filter = _filter.FirstOrDefault(f => !string.IsNullOrEmpty(f) && service.ServiceName.StartsWith(f, StringComparison.InvariantCultureIgnoreCase));
                    if (filter == null)
                    {
                        continue;
                    }

                    Log.TraceMsg(LogEventType.Information, "Stopping broker: {0}", service.ServiceName);
                    StopService(service.ServiceName, 70);
                    _stoppedBrokers.Add(new TnsServerInfo { Name = service.ServiceName, Filter = filter, Enabled = true });
                }
            }
            else
            {
                foreach (var broker in _stoppedBrokers.Where(b => ServiceExist(b.Name)))
                {
                    Log.TraceMsg(LogEventType.Information, "Starting broker: {0}", broker.Name);
                    StartService(broker.Name, 40);
                }

                _stoppedBrokers.Clear();
            }
        }
    }
}
