/*
 * Runs one prerequisite check and reports its progress through PropertyChanged. Validate moves
 * Status from Pending to Running, calls the subclass's OnValidate, and turns any exception into
 * Invalid while keeping it in Exception. It then raises a change for Instructions so a view
 * rereads the text subclasses added to InstructionList. Reset returns the step to Pending with no
 * instructions or exception, so it can be validated again. Subclasses also get the list of
 * installed applications read from the registry's uninstall keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    /// <summary>
    /// A prerequisite check: OnValidate gives the status and fills InstructionList with what the user must do.
    /// </summary>
    public abstract class BasePrerequisiteStep : IPrerequisiteStep
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string UninstallKeyWow64 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Starts as Pending; only Validate and Reset change it.
        /// </summary>
        private PrerequisiteStepStatus _status = PrerequisiteStepStatus.Pending;
        /// <summary>
        /// Kept from the last failed OnValidate until Reset; a later successful Validate does not
        /// clear it.
        /// </summary>
        private Exception _exception;

        protected List<string> InstructionList { get; } = new List<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract string Name { get; }

        public virtual IEnumerable<string> Dependencies => Enumerable.Empty<string>();

        public string Instructions => string.Join(Environment.NewLine, InstructionList);

        public Exception Exception
        {
            get => _exception;
            protected set { _exception = value; OnPropertyChanged(nameof(Exception)); }
        }

        public PrerequisiteStepStatus Status
        {
            get => _status;
            private set { _status = value; OnPropertyChanged(nameof(Status)); }
        }

        /// <summary>
        /// Runs the check; takes at least minimumTicks so that a user sees the step running.
        /// Returns true only when the step is valid.
        /// </summary>
        public bool Validate(long minimumTicks = 0)
        {
            var stopwatch = Stopwatch.StartNew();
            Status = PrerequisiteStepStatus.Running;
            PrerequisiteStepStatus status;
            try
            {
                status = OnValidate();
            }
            catch (Exception e)
            {
                Exception = e;
                status = PrerequisiteStepStatus.Invalid;
            }

            // Pads the check to the requested length: with minimumTicks of
            // TimeSpan.FromSeconds(1).Ticks (10,000,000) and a check taking 300 ms, the thread
            // sleeps the remaining 700 ms before the final status is set. A check already longer
            // than the minimum gives a negative remainder and no sleep.
            var remaining = TimeSpan.FromTicks(minimumTicks) - stopwatch.Elapsed;
            if (remaining > TimeSpan.Zero)
            {
                Thread.Sleep(remaining);
            }

            Status = status;
            // Instructions is derived from InstructionList and has no setter, so its change is
            // raised here, once the final status is known.
            OnPropertyChanged(nameof(Instructions));
            return status == PrerequisiteStepStatus.Valid;
        }

        public void Reset()
        {
            InstructionList.Clear();
            Exception = null;
            Status = PrerequisiteStepStatus.Pending;
        }

        protected abstract PrerequisiteStepStatus OnValidate();

        /// <summary>Display names of the applications installed on this machine (both registry views).</summary>
        protected IEnumerable<string> InstalledApplications => InstalledApplicationsWithVersion.Select(a => a.Name);

        /// <summary>Display names and versions of the applications installed on this machine.</summary>
        protected IEnumerable<InstalledApplication> InstalledApplicationsWithVersion
        {
            get
            {
                var result = new List<InstalledApplication>();
                // Both the native and the WOW6432Node uninstall keys are read, so 32-bit and
                // 64-bit installations are both found; an application registered in both appears
                // twice.
                foreach (var keyName in new[] { UninstallKey, UninstallKeyWow64 })
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(keyName))
                    {
                        if (key == null)
                        {
                            continue;
                        }

                        foreach (var subKeyName in key.GetSubKeyNames())
                        {
                            using (var subKey = key.OpenSubKey(subKeyName))
                            {
                                // Entries without a DisplayName are skipped, and a missing
                                // DisplayVersion becomes an empty string. The registry is read
                                // anew on each access of the property.
                                var name = subKey?.GetValue("DisplayName") as string;
                                if (!string.IsNullOrEmpty(name))
                                {
                                    result.Add(new InstalledApplication(name, subKey.GetValue("DisplayVersion") as string ?? string.Empty));
                                }
                            }
                        }
                    }
                }

                return result;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public class InstalledApplication
        {
            public InstalledApplication(string name, string version)
            {
                Name = name;
                Version = version;
            }

            public string Name { get; }

            public string Version { get; }
        }
    }
}
