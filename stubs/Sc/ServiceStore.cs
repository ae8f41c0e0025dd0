/*
 * Stand-in for the Windows service control manager's database, as the sc stand-in uses it: the
 * services (name, display name, binary path, start type, account, failure actions, state, process
 * id, exit code) kept in services.xml in the folder the environment variable SC_STANDIN_FOLDER
 * names (default: sc-standin under the temp folder). Each sc run loads the file, changes it and
 * saves it. A service that one run left START_PENDING or STOP_PENDING has reached RUNNING or
 * STOPPED by the next run; a service deleted while running is removed once it has stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Sc
{
    public enum State
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    public class Service
    {
        public const int NeverStarted = 1077;

        public string Name;
        public string DisplayName;
        public string BinaryPath;
        public string StartType = "demand";
        public string Account = "LocalSystem";
        public int ResetSeconds;
        public string FailureActions = "";
        public State State = State.Stopped;
        public int ProcessId;
        public int ExitCode = NeverStarted;
        public bool MarkedForDeletion;
    }

    public class ServiceStore
    {
        public const string FolderVariable = "SC_STANDIN_FOLDER";

        private readonly string _path;
        private int _nextProcessId = 1000;

        public List<Service> Services { get; } = new List<Service>();

        public ServiceStore()
        {
            var folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Path.GetTempPath(), "sc-standin");
            }
            _path = Path.Combine(folder, "services.xml");
            if (!File.Exists(_path))
            {
                return;
            }

            var root = XDocument.Load(_path).Root;
            _nextProcessId = (int)root.Attribute("nextProcessId");
            foreach (var e in root.Elements("service"))
            {
                var service = new Service
                {
                    Name = (string)e.Attribute("name"),
                    DisplayName = (string)e.Attribute("displayName"),
                    BinaryPath = (string)e.Attribute("binPath"),
                    StartType = (string)e.Attribute("start"),
                    Account = (string)e.Attribute("obj"),
                    ResetSeconds = (int)e.Attribute("reset"),
                    FailureActions = (string)e.Attribute("actions"),
                    State = (State)Enum.Parse(typeof(State), (string)e.Attribute("state")),
                    ProcessId = (int)e.Attribute("pid"),
                    ExitCode = (int)e.Attribute("exitCode"),
                    MarkedForDeletion = (bool)e.Attribute("deleted")
                };
                // pending states complete between two runs
                if (service.State == State.StartPending)
                {
                    service.State = State.Running;
                }
                else if (service.State == State.StopPending)
                {
                    service.State = State.Stopped;
                    service.ProcessId = 0;
                }
                if (!(service.MarkedForDeletion && service.State == State.Stopped))
                {
                    Services.Add(service);
                }
            }
        }

        public Service Find(string name)
        {
            return Services.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public int NewProcessId()
        {
            _nextProcessId += 4;
            return _nextProcessId;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            new XDocument(new XElement("services", new XAttribute("nextProcessId", _nextProcessId),
                Services.Select(s => new XElement("service",
                    new XAttribute("name", s.Name),
                    new XAttribute("displayName", s.DisplayName ?? s.Name),
                    new XAttribute("binPath", s.BinaryPath),
                    new XAttribute("start", s.StartType),
                    new XAttribute("obj", s.Account),
                    new XAttribute("reset", s.ResetSeconds),
                    new XAttribute("actions", s.FailureActions),
                    new XAttribute("state", s.State),
                    new XAttribute("pid", s.ProcessId),
                    new XAttribute("exitCode", s.ExitCode),
                    new XAttribute("deleted", s.MarkedForDeletion))))).Save(_path);
        }
    }
}
