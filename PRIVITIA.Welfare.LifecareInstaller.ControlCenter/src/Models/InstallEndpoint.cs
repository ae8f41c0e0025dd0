/*
 * Models one remote install endpoint for a bindable list, tracking its run state and last result.
 * It is built from a type name and starts in NoStatus; SetPending and SetFailure clear the result
 * and mark it queued or failed, and RunInstall calls the gateway and ends in Success or Failure.
 * RunInstall picks a generic or domain install from its domain argument alone, not from the stored
 * Type. Message renders the stored result as text and is tied to Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;
using PRIVITIA.Welfare.Common.Data.Configuration;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class InstallEndpoint : ObservableObject
    {
        private string _name;
        private string _address;
        private OperationalWsType _type;
        private bool _authenticate;
        private InstallEndpointStatus _status;
        private OperationalWsResult _result;

        public InstallEndpoint(string name, string address, string type, bool authenticate)
        {
            Name = name;
            Address = address;
            // Enum.Parse is case-sensitive and throws for a null or unrecognised name, so
            // construction fails for an unknown type.
            Type = (OperationalWsType)System.Enum.Parse(typeof(OperationalWsType), type);
            Authenticate = authenticate;
            Status = InstallEndpointStatus.NoStatus;
            Result = null;
        }

        public string Name
        {
            get { return _name; }
            private set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public string Address
        {
            get { return _address; }
            private set
            {
                if (value != _address)
                {
                    _address = value;
                    RaisePropertyChanged("Address");
                }
            }
        }

        public OperationalWsType Type
        {
            get { return _type; }
            private set
            {
                if (value != _type)
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        public bool Authenticate
        {
            get { return _authenticate; }
            private set
            {
                if (value != _authenticate)
                {
                    _authenticate = value;
                    RaisePropertyChanged("Authenticate");
                }
            }
        }

        public InstallEndpointStatus Status
        {
            get { return _status; }
            private set
            {
                if (value != _status)
                {
                    _status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }

        public OperationalWsResult Result
        {
            get { return _result; }
            private set
            {
                if (value != _result)
                {
                    _result = value;
                    RaisePropertyChanged("Result");
                }
            }
        }

        /// <summary>
        /// Gives the status text and then a blank line when the status text has visible characters,
        /// then one entry per step; a null Result gives null. For example, an empty status with
        /// three steps gives just the three step messages.
        /// </summary>
        [DependsOnProperty("Result")]
        public string Message
        {
            get
            {
                if (Result == null)
                {
                    return null;
                }

                List<string> messages = new List<string>();
                if(!string.IsNullOrWhiteSpace(Result.StatusText))
                {
                    messages.Add(Result.StatusText);
                    messages.Add(string.Empty);
                }

                messages.AddRange(Result.Steps.Select(step => OperationalWsResultHelper.GetStepsLogMessage(step, 0, false)));

                return string.Join(Environment.NewLine, messages);
            }
        }

        /// <summary>
        /// No Running state is set before the call, so the endpoint keeps its previous status until
        /// the gateway returns. The whole result is returned, not only the success flag, and true
        /// is passed as the last argument on every gateway call.
        /// </summary>
        public OperationalWsResult RunInstall(IOperationalWsGateway gateway, string domain, DatabaseSourceAndAdminCredentials credentials)
        {
            // A domain of "*" selects a generic install with no domain passed on; any other value,
            // including an empty string, installs for that domain. A null domain throws here,
            // before any call.
            OperationalWsConfig operationalWsConfig = new OperationalWsConfig
            {
                Path = Address,
                Authenticate = false,
                Diagnostics = OperationalWsType.None,
                Installation = domain.Equals("*") ? OperationalWsType.Generic : OperationalWsType.Domain
            };

            switch (operationalWsConfig.Installation)
            {
                case OperationalWsType.Generic:
                    Result = gateway.Install(operationalWsConfig, null, credentials, true);
                    break;
                case OperationalWsType.Domain:
                    Result = gateway.Install(operationalWsConfig, domain, credentials, true);
                    break;
                default:
                    Result = new OperationalWsResult { Success = true };
                    break;
            }

            Status = Result.Success ? InstallEndpointStatus.Success : InstallEndpointStatus.Failure;
            return Result;
        }

        public void SetPending()
        {
            Status = InstallEndpointStatus.Pending;
            Result = null;
        }

        /// <summary>
        /// Marks the endpoint failed without a result, so Message returns null and only Status
        /// records the failure.
        /// </summary>
        public void SetFailure()
        {
            Status = InstallEndpointStatus.Failure;
            Result = null;
        }
    }
}
