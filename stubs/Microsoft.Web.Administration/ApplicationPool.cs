/*
 * Stand-in for IIS's Microsoft.Web.Administration application pools: runtime version, bitness,
 * pipeline mode, process model (identity, idle timeout, user profile), periodic restart and the
 * started/stopped state, kept as attributes of the pool's element in ServerManager's file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    public class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        protected override string ItemName => "add";

        public ApplicationPool this[string name] => Find("name", name);

        public ApplicationPool Add(string name)
        {
            var pool = AddNew();
            pool.Name = name;
            return pool;
        }
    }

    public class ApplicationPool : ConfigurationElement
    {
        public string Name
        {
            get => Get("name");
            set => this["name"] = value;
        }

        public string ManagedRuntimeVersion
        {
            get => Get("managedRuntimeVersion", "v4.0");
            set => this["managedRuntimeVersion"] = value;
        }

        public bool Enable32BitAppOnWin64
        {
            get => GetBool("enable32BitAppOnWin64");
            set => this["enable32BitAppOnWin64"] = value;
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            get => Enum.TryParse(Get("managedPipelineMode"), out ManagedPipelineMode mode) ? mode : ManagedPipelineMode.Integrated;
            set => this["managedPipelineMode"] = value;
        }

        public bool AutoStart
        {
            get => GetBool("autoStart", true);
            set => this["autoStart"] = value;
        }

        public ObjectState State => Enum.TryParse(Get("state"), out ObjectState state) ? state : ObjectState.Started;

        public ApplicationPoolProcessModel ProcessModel => Wrap<ApplicationPoolProcessModel>(ServerManager.Child(Element, "processModel"));

        public ApplicationPoolRecycling Recycling => Wrap<ApplicationPoolRecycling>(ServerManager.Child(Element, "recycling"));

        /// <summary>
        /// Unlike the library, which has IIS start the pool, this only writes a state attribute
        /// that State reads back. Stop does likewise with Stopped.
        /// </summary>
        public ObjectState Start()
        {
            this["state"] = ObjectState.Started;
            return State;
        }

        public ObjectState Stop()
        {
            this["state"] = ObjectState.Stopped;
            return State;
        }

        /// <summary>Counts the recycles, so a caller can see one happened.</summary>
        public ObjectState Recycle()
        {
            // The library restarts the pool's worker processes here. This only adds one to a
            // recycles attribute and sets the state to Started. An absent or non-numeric count
            // counts as 0, so the first call stores 1.
            this["recycles"] = (int.TryParse(Get("recycles"), out var count) ? count : 0) + 1;
            return Start();
        }

        public WorkerProcessCollection WorkerProcesses => new WorkerProcessCollection();
    }

    public class ApplicationPoolProcessModel : ConfigurationElement
    {
        public ProcessModelIdentityType IdentityType
        {
            get => Enum.TryParse(Get("identityType"), out ProcessModelIdentityType type) ? type : ProcessModelIdentityType.ApplicationPoolIdentity;
            set => this["identityType"] = value;
        }

        public string UserName
        {
            get => Get("userName");
            set => this["userName"] = value;
        }

        public string Password
        {
            get => Get("password");
            set => this["password"] = value;
        }

        public TimeSpan IdleTimeout
        {
            get => TimeSpan.TryParse(Get("idleTimeout"), out var timeout) ? timeout : TimeSpan.FromMinutes(20);
            set => this["idleTimeout"] = value;
        }

        public bool LoadUserProfile
        {
            get => GetBool("loadUserProfile");
            set => this["loadUserProfile"] = value;
        }
    }

    public class ApplicationPoolRecycling : ConfigurationElement
    {
        public ApplicationPoolPeriodicRestart PeriodicRestart => Wrap<ApplicationPoolPeriodicRestart>(ServerManager.Child(Element, "periodicRestart"));
    }

    public class ApplicationPoolPeriodicRestart : ConfigurationElement
    {
        public TimeSpan Time
        {
            get => TimeSpan.TryParse(Get("time"), out var time) ? time : TimeSpan.FromHours(29);
            set => this["time"] = value;
        }

        /// <summary>Times of day the pool recycles, kept as a comma separated list.</summary>
        public IList<TimeSpan> ScheduleTimes
        {
            // Each read parses a new list, so adding to it stores nothing, unlike the library's
            // Schedule collection. Only SetSchedule stores times.
            get => (Get("schedule") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(TimeSpan.Parse).ToList();
        }

        public void SetSchedule(IEnumerable<TimeSpan> times)
        {
            this["schedule"] = string.Join(",", times);
        }
    }

    /// <summary>No worker processes run in the stand-in, so there are never requests in flight.</summary>
    public class WorkerProcessCollection : List<WorkerProcess>
    {
    }

    public class WorkerProcess
    {
        public int ProcessId { get; set; }
    }
}
