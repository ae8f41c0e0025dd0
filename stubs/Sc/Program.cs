/*
 * Stand-in for the Windows service control program sc.exe (built as sc.exe): answers the commands
 * that 031's WE.Deploy.ServiceManager gives (query, start, stop, create, config, failure, delete)
 * from the services in ServiceStore, prints what sc prints for them and exits with sc's exit code
 * (0, or the Windows error number, which outside Windows is cut to its low 8 bits; the number in
 * full is in the "[SC] ... FAILED n:" line). No service binary is run: start checks that the binary
 * exists and gives the service a new process id; stop ends it.
 * Usage: mono sc.exe <command> <service name> [option= value ...]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sc
{
    public static class Program
    {
        private const int FileNotFound = 2;
        private const int InvalidParameter = 87;
        private const int InvalidName = 123;
        private const int AlreadyRunning = 1056;
        private const int ServiceDisabled = 1058;
        private const int DoesNotExist = 1060;
        private const int CannotAcceptControl = 1061;
        private const int NotActive = 1062;
        private const int MarkedForDelete = 1072;
        private const int Exists = 1073;
        private const int InvalidCommandLine = 1639;

        private static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
        {
            { FileNotFound, "The system cannot find the file specified." },
            { InvalidParameter, "The parameter is incorrect." },
            { InvalidName, "The filename, directory name, or volume label syntax is incorrect." },
            { AlreadyRunning, "An instance of the service is already running." },
            { ServiceDisabled, "The service cannot be started, either because it is disabled or because it has no enabled devices associated with it." },
            { DoesNotExist, "The specified service does not exist as an installed service." },
            { CannotAcceptControl, "The service cannot accept control messages at this time." },
            { NotActive, "The service has not been started." },
            { MarkedForDelete, "The specified service has been marked for deletion." },
            { Exists, "The specified service already exists." },
        };

        private static readonly string[] StartTypes = { "boot", "system", "auto", "demand", "disabled", "delayed-auto" };

        public static int Main(string[] args)
        {
            // Unlike Windows sc, where "sc query" with no service name lists all services, this
            // stub always needs a service name and prints only a short usage text.
            if (args.Length < 2)
            {
                Console.WriteLine("USAGE:");
                Console.WriteLine("        sc <command> [service name] <option1> <option2>...");
                Console.WriteLine("        commands: query, start, stop, create, config, failure, delete");
                return InvalidCommandLine;
            }

            var store = new ServiceStore();
            var command = args[0].ToLowerInvariant();
            var name = args[1];
            var exitCode = Run(store, command, name, args.Skip(2).ToArray());
            store.Save();
            return exitCode;
        }

        private static int Run(ServiceStore store, string command, string name, string[] rest)
        {
            // Arguments after the service name are dropped for query, start, stop and delete,
            // whereas Windows sc passes the extra arguments of start on to the service.
            switch (command)
            {
                case "query":
                    return Open(store, name, "EnumQueryServicesStatus:OpenService", out var queried) ?? Status(queried, false);
                case "start":
                    return Open(store, name, "OpenService", out var started) ?? Start(store, started);
                case "stop":
                    return Open(store, name, "OpenService", out var stopped) ?? Stop(stopped);
                case "create":
                    return Create(store, name, rest);
                case "config":
                    return Open(store, name, "OpenService", out var configured) ?? Config(configured, rest);
                case "failure":
                    return Open(store, name, "OpenService", out var failing) ?? Failure(failing, rest);
                case "delete":
                    return Open(store, name, "OpenService", out var deleted) ?? Delete(store, deleted);
                default:
                    Console.WriteLine("[SC] unknown command: " + command);
                    return InvalidCommandLine;
            }
        }

        private static int? Open(ServiceStore store, string name, string api, out Service service)
        {
            service = IsValidName(name) ? store.Find(name) : null;
            if (service == null)
            {
                return Fail(api, IsValidName(name) ? DoesNotExist : InvalidName);
            }
            return null;
        }

        private static bool IsValidName(string name)
        {
            return name.Length > 0 && name.Length <= 256 && name.IndexOfAny(new[] { '/', '\\' }) < 0;
        }

        private static int Start(ServiceStore store, Service service)
        {
            if (service.MarkedForDeletion)
            {
                return Fail("StartService", MarkedForDelete);
            }
            if (service.StartType == "disabled")
            {
                return Fail("StartService", ServiceDisabled);
            }
            if (service.State != State.Stopped)
            {
                return Fail("StartService", AlreadyRunning);
            }
            if (!File.Exists(ExecutablePath(service.BinaryPath)))
            {
                return Fail("StartService", FileNotFound);
            }
            service.State = State.StartPending;
            service.ProcessId = store.NewProcessId();
            service.ExitCode = 0;
            return Status(service, true);
        }

        private static int Stop(Service service)
        {
            if (service.State == State.Stopped)
            {
                return Fail("ControlService", NotActive);
            }
            if (service.State != State.Running)
            {
                return Fail("ControlService", CannotAcceptControl);
            }
            service.State = State.StopPending;
            service.ExitCode = 0;
            return Status(service, false);
        }

        private static int Create(ServiceStore store, string name, string[] options)
        {
            if (!IsValidName(name))
            {
                return Fail("CreateService", InvalidName);
            }
            var existing = store.Find(name);
            if (existing != null)
            {
                return Fail("CreateService", existing.MarkedForDeletion ? MarkedForDelete : Exists);
            }
            var service = new Service { Name = name, DisplayName = name };
            if (!Apply(service, options) || string.IsNullOrEmpty(service.BinaryPath))
            {
                return Fail("CreateService", InvalidParameter);
            }
            store.Services.Add(service);
            return Success("CreateService");
        }

        private static int Config(Service service, string[] options)
        {
            if (service.MarkedForDeletion)
            {
                return Fail("ChangeServiceConfig", MarkedForDelete);
            }
            var changed = new Service { Name = service.Name, DisplayName = service.DisplayName, BinaryPath = service.BinaryPath, StartType = service.StartType, Account = service.Account };
            if (!Apply(changed, options) || string.IsNullOrEmpty(changed.BinaryPath))
            {
                return Fail("ChangeServiceConfig", InvalidParameter);
            }
            service.DisplayName = changed.DisplayName;
            service.BinaryPath = changed.BinaryPath;
            service.StartType = changed.StartType;
            service.Account = changed.Account;
            return Success("ChangeServiceConfig");
        }

        /// <summary>reset= seconds actions= type/milliseconds[/type/milliseconds...], type restart, run, reboot or empty (none).</summary>
        private static int Failure(Service service, string[] options)
        {
            // Only reset= and actions= are accepted here; Windows sc failure also takes reboot=
            // and command=, which this stub turns down with error 87.
            var values = Options(options);
            int reset = service.ResetSeconds;
            var actions = service.FailureActions;
            if (values == null
                || values.Keys.Any(key => key != "reset" && key != "actions")
                || (values.TryGetValue("reset", out var resetText) && !int.TryParse(resetText, out reset))
                || (values.TryGetValue("actions", out actions) && !IsFailureActions(actions)))
            {
                return Fail("ChangeServiceConfig2", InvalidParameter);
            }
            service.ResetSeconds = reset;
            service.FailureActions = actions ?? service.FailureActions;
            return Success("ChangeServiceConfig2");
        }

        private static bool IsFailureActions(string actions)
        {
            var parts = actions.Split('/');
            return parts.Length % 2 == 0 && Enumerable.Range(0, parts.Length / 2).All(i =>
                new[] { "", "restart", "run", "reboot" }.Contains(parts[2 * i].ToLowerInvariant()) && int.TryParse(parts[2 * i + 1], out _));
        }

        private static int Delete(ServiceStore store, Service service)
        {
            if (service.MarkedForDeletion)
            {
                return Fail("DeleteService", MarkedForDelete);
            }
            if (service.State == State.Stopped)
            {
                store.Services.Remove(service);
            }
            else
            {
                service.MarkedForDeletion = true;
            }
            return Success("DeleteService");
        }

        /// <summary>Applies binPath=, DisplayName=, start=, obj= and password= (the password is not kept).</summary>
        private static bool Apply(Service service, string[] options)
        {
            var values = Options(options);
            if (values == null)
            {
                return false;
            }
            foreach (var option in values)
            {
                switch (option.Key)
                {
                    case "binpath": service.BinaryPath = option.Value; break;
                    case "displayname": service.DisplayName = option.Value; break;
                    case "obj": service.Account = option.Value; break;
                    case "password": break;
                    case "start":
                        if (!StartTypes.Contains(option.Value.ToLowerInvariant()))
                        {
                            return false;
                        }
                        service.StartType = option.Value.ToLowerInvariant();
                        break;
                    default: return false;
                }
            }
            return true;
        }

        /// <summary>sc's options are "name=" and the value as the next argument; null when they are not.</summary>
        private static Dictionary<string, string> Options(string[] options)
        {
            var values = new Dictionary<string, string>();
            for (var i = 0; i < options.Length; i += 2)
            {
                if (!options[i].EndsWith("=") || i + 1 >= options.Length)
                {
                    return null;
                }
                values[options[i].TrimEnd('=').ToLowerInvariant()] = options[i + 1];
            }
            return values;
        }

        /// <summary>The program of a binary path: the quoted part, else up to ".exe", else all of it.</summary>
        private static string ExecutablePath(string binaryPath)
        {
            if (binaryPath.StartsWith("\""))
            {
                var end = binaryPath.IndexOf('"', 1);
                return end < 0 ? binaryPath.Substring(1) : binaryPath.Substring(1, end - 1);
            }
            var exe = binaryPath.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            return exe < 0 ? binaryPath : binaryPath.Substring(0, exe + 4);
        }

        private static int Status(Service service, bool withProcess)
        {
            var pending = service.State == State.StartPending || service.State == State.StopPending;
            var stoppable = service.State == State.Running || service.State == State.StopPending;
            Console.WriteLine();
            Console.WriteLine("SERVICE_NAME: " + service.Name);
            // TYPE and the line of accepted controls are fixed here, while Windows sc prints the
            // type and the controls that the service itself reports.
            Console.WriteLine("        TYPE               : 10  WIN32_OWN_PROCESS");
            Console.WriteLine($"        STATE              : {(int)service.State}  {StateName(service.State)}");
            Console.WriteLine(stoppable
                ? "                                (STOPPABLE, NOT_PAUSABLE, ACCEPTS_SHUTDOWN)"
                : "                                (NOT_STOPPABLE, NOT_PAUSABLE, IGNORES_SHUTDOWN)");
            Console.WriteLine($"        WIN32_EXIT_CODE    : {service.ExitCode}  (0x{service.ExitCode:x})");
            // SERVICE_EXIT_CODE and CHECKPOINT are always 0 and WAIT_HINT is a fixed 2000 ms while
            // a start or stop is pending, where Windows sc shows the values that the service
            // reports.
            Console.WriteLine("        SERVICE_EXIT_CODE  : 0  (0x0)");
            Console.WriteLine("        CHECKPOINT         : 0x0");
            Console.WriteLine($"        WAIT_HINT          : 0x{(pending ? 2000 : 0):x}");
            if (withProcess)
            {
                Console.WriteLine($"        PID                : {service.ProcessId}");
                Console.WriteLine("        FLAGS              :");
            }
            return 0;
        }

        private static string StateName(State state)
        {
            switch (state)
            {
                case State.StartPending: return "START_PENDING";
                case State.StopPending: return "STOP_PENDING";
                case State.Running: return "RUNNING";
                default: return "STOPPED";
            }
        }

        private static int Success(string api)
        {
            Console.WriteLine($"[SC] {api} SUCCESS");
            return 0;
        }

        private static int Fail(string api, int error)
        {
            Console.WriteLine($"[SC] {api} FAILED {error}:");
            Console.WriteLine();
            Console.WriteLine(Messages[error]);
            Console.WriteLine();
            return error;
        }
    }
}
