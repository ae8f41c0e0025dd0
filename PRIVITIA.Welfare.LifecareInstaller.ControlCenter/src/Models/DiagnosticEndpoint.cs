/*
 * Models one remote diagnostics endpoint for a bindable list, tracking its run state and last
 * result. The constructor parses the endpoint type from a string and starts in NoStatus;
 * SetPending marks it queued and clears any old result; PerformDiagnostics moves it to Running,
 * calls the gateway, and ends in Success or Failure. All setters are private and notify only on
 * change, so callers move the state only through these methods. Message turns the stored result
 * into display text and is tied to Result.
 */
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class DiagnosticEndpoint : ObservableObject
    {
        private string _name;
        private string _address;
        private OperationalWsType _type;
        private bool _authenticate;
        private DiagnosticEndpointStatus _status;
        private OperationalWsResult _result;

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

        public DiagnosticEndpointStatus Status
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
        /// Builds the display text: the status text and then a blank line, but only if the status
        /// text has visible characters, followed by one entry per step, all joined with the
        /// platform newline. For example, a status of "Failed" with two steps gives "Failed", an
        /// empty line and the two step messages. A null Result gives null rather than an empty
        /// string.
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

                return string.Join(System.Environment.NewLine, messages);
            }
        }

        public DiagnosticEndpoint(string name, string address, string type, bool authenticate)
        {
            Name = name;
            Address = address;
            // Enum.Parse is case-sensitive and throws for a null or unrecognised name, so an
            // endpoint cannot be built with an unknown type.
            Type = (OperationalWsType)System.Enum.Parse(typeof(OperationalWsType), type);
            Authenticate = authenticate;
            Status = DiagnosticEndpointStatus.NoStatus;
            Result = null;
        }

        public void SetPending()
        {
            Status = DiagnosticEndpointStatus.Pending;
            Result = null;
        }

        /// <summary>
        /// Runs diagnostics synchronously and returns whether they succeeded. Generic endpoints are
        /// called without a domain, Domain endpoints with the given one, and any other type counts
        /// as an immediate success with no call made. The mode is passed through unchanged and
        /// defaults to "full".
        /// </summary>
        public bool PerformDiagnostics(IOperationalWsGateway gateway, string domain, string mode = "full")
        {
            Status = DiagnosticEndpointStatus.Running;

            // Only the diagnostics type is filled from this endpoint; Installation stays None.
            var operationalWsConfig = new OperationalWsConfig
            {
                Path = Address,
                Authenticate = false,
                Diagnostics = Type,
                Installation = OperationalWsType.None
            };

            switch (operationalWsConfig.Diagnostics)
            {
                case OperationalWsType.Generic:
                    Result = gateway.PerformDiagnostics(operationalWsConfig, mode, null);
                    break;
                case OperationalWsType.Domain:
                    Result = gateway.PerformDiagnostics(operationalWsConfig, mode, domain);
                    break;
                default:
                    Result = new OperationalWsResult {Success = true};
                    break;
            }
            
            // If the gateway call throws, nothing here catches it, so Status stays at Running and
            // Result keeps its earlier value.
            Status = Result.Success ? DiagnosticEndpointStatus.Success : DiagnosticEndpointStatus.Failure;
            return Result.Success;
        }
    }
}
