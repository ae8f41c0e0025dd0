/*
 * Stops and later restarts the running Windows services whose names contain "Welfare Agent" or
 * "Education Agent". A Stop instance finds the running matching services, stops each one and
 * appends its name to a list supplied by the caller. A Start instance walks that same list,
 * restarts each service that still exists and then empties it. The two instances share state only
 * through that list object, so the Stop action must run before a Start action that was given the
 * same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class AgentServicesAction : ServiceBaseAction
    {
        private readonly ServiceHandlingType _serviceHandlingType;
        private readonly List<string> _stoppedAgents;
        


        /// <summary>
        /// Any handling type other than Start or Stop gets an empty description.
        /// </summary>
        public override string Description => _serviceHandlingType switch
        {
            ServiceHandlingType.Start => "Starting agents",
            ServiceHandlingType.Stop => "Stopping agents",
            _ => string.Empty
        };

        public AgentServicesAction(InstallContext installContext, List<string> stoppedAgents,
            ServiceHandlingType serviceHandlingType) : base(installContext)
        {
            _stoppedAgents = stoppedAgents;
            _serviceHandlingType = serviceHandlingType;
        }

        /// <summary>
        /// The action is always added; if no agents are running, Stop does nothing and Start
        /// iterates an empty list.
        /// </summary>
        public override bool ShouldBeAdded() => true;

        protected override void Run()
        {
            // Any other enum value leaves Run doing nothing.
            switch (_serviceHandlingType)
            {
                case ServiceHandlingType.Start:
                    StartAgentServices();
                    break;
                case ServiceHandlingType.Stop:
                    StopAgentServices();
                    break;
            }
        }

        private void StopAgentServices()
        {
            // FindAgentServices already returns only running services, and ServiceExist checks
            // each name again before it is stopped.
            foreach (var service in FindAgentServices().Where(ServiceExist))
            {
                Log.TraceMsg(LogEventType.Information, "Stopping service: {0}", service);
                StopService(service, 70);
                // The name is recorded after the stop call, and these recorded names are exactly
                // the ones the Start pass restarts.
                _stoppedAgents.Add(service);
            }
        }

        private List<string> FindAgentServices()
        {
            var servers = new List<string>();

            foreach (var service in ServiceController.GetServices())
            {
                // This is a case-sensitive substring match, so "North Welfare Agent 2" matches but
                // "north welfare agent" does not.
                if (!service.ServiceName.Contains("Welfare Agent") && !service.ServiceName.Contains("Education Agent"))
                    continue;

                // Agents that are not running are skipped, so the Start pass never starts a
                // service that was stopped before the install began.
                if (service.Status != ServiceControllerStatus.Running)
                    continue;

                servers.Add(service.ServiceName);
            }
            return servers;
        }

        private void StartAgentServices()
        {
            foreach (var service in _stoppedAgents)
            {
                if (ServiceExist(service))
                {
                    Log.TraceMsg(LogEventType.Information, "Starting service: {0}", service);
                    StartService(service, 40);
                    // There is a fixed 20-second pause after each start, so restarting three
                    // agents adds at least 60 seconds.
                    Thread.Sleep(20000);
                }
                else
                {
                    Log.TraceMsg(LogEventType.Information, "Failed to start service " + service + ", service doesn't exist!");
                }
            }
            // Clearing the list drops missing services as well, so a repeated Start pass restarts
            // nothing.
            _stoppedAgents.Clear();
        }
    }
}
