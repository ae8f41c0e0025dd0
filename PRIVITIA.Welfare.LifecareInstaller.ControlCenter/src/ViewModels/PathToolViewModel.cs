/*
 * Searches stored paths in meta and TSS and lets the user edit the meta ones. Search keeps the
 * leaves under MetaRootKey and the attributes of TssObjectName whose values look like a drive or
 * UNC path and contain SearchText. Save writes back the meta items whose FriendlyPath differs from
 * RawPath, audits them and searches again. Both run through Run, on a background task that holds
 * IsBusy and turns exceptions into an error note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using PRIVITIA.Welfare.LifecareInstaller.Setup;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
    /// <summary>
    /// Finds the file paths (drive or UNC) stored in meta under a root key of the meta domain and in a TSS object
    /// of the TSS domain, optionally only those containing a text; the meta paths edited are written back.
    /// </summary>
    public class PathToolViewModel : LccPageViewModelBase
    {
        /// <summary>
        /// Matches a value starting with a drive letter and backslash, or with two backslashes:
        /// C:\Data and \\server\share match, C:Data and /usr do not.
        /// </summary>
        private static readonly Regex PathPattern = new Regex(@"^([a-zA-Z]:\\|\\\\)");
        private bool _isBusy;

        public PathToolViewModel(ApplicationViewModel applicationViewModel) : base(applicationViewModel)
        {
            PathItems = new ConcurrentObservableCollection<PathItem>();
            MetaRootKey = "Common";
        }

        public override string Name => "PathTool";

        public ConcurrentObservableCollection<PathItem> PathItems { get; }
        public string MetaRootKey { get; set; }
        public string TssObjectName { get; set; }
        public string SearchText { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    SetCursorType(value ? Cursors.Wait : null);
                    RaisePropertyChanged();
                }
            }
        }

        public ICommand SearchCommand => CreateCommand(p => Run(Search), p => !IsBusy);
        /// <summary>
        /// Save is enabled only when at least one meta item has been edited; edits to TSS items
        /// never enable it.
        /// </summary>
        public ICommand SaveCommand => CreateCommand(p => Run(Save), p => !IsBusy && PathItems.Any(IsChanged));

        private void Run(Action action)
        {
            Task.Factory.StartNew(() =>
            {
                // Each run clears old notes first; a failure is logged and shown in a transient
                // note that includes the exception message.
                CloseAllNotifications();
                IsBusy = true;
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    EventLog.WriteError(ex, "{0}", ex.Message);
                    AddNotification(NotificationType.Error, ResourceHandler.GetString("PathToolFailed", ex.Message), false);
                }
                finally
                {
                    IsBusy = false;
                }
            }).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
        }

        private bool Matches(string value)
        {
            // Null values never match; an empty SearchText keeps every path, otherwise the text is
            // looked for ignoring case, so "logs" matches D:\Logs\app.
            return value != null && PathPattern.IsMatch(value) &&
                   (string.IsNullOrEmpty(SearchText) || value.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static bool IsChanged(PathItem item)
        {
            return item.Storage == PathItem.StorageType.META && item.FriendlyPath != item.RawPath;
        }

        private void Search()
        {
            // Cleared first, so each search replaces the previous results, including the search
            // that follows a save.
            PathItems.Clear();
            var reader = ApplicationViewModel.GatewayFactory.GetReader(MetaDomainId);
            // A blank or unknown root key skips meta without an error; the TSS part still runs.
            if (!string.IsNullOrWhiteSpace(MetaRootKey) && reader.ContainsKey(MetaRootKey))
            {
                foreach (var item in reader[MetaRootKey].SelectMany(Leaves).Where(i => Matches(i.GetString())))
                {
                    PathItems.Add(new PathItem(PathItem.StorageType.META, item));
                }
            }
            if (!string.IsNullOrWhiteSpace(TssObjectName))
            {
                // The TSS handler is disposed as soon as the object's attributes have been read.
                using (var tss = new TssHandler(NameServer, TssDomainId, Login, TssPassword, TssRole))
                {
                    foreach (var item in tss.GetTssObject(TssObjectName, SecurityObjectType.Gem, new List<ReadAttribute>(), string.Empty, string.Empty).Where(i => Matches(i.Value)))
                    {
                        PathItems.Add(new PathItem(PathItem.StorageType.TSS, item));
                    }
                }
            }
            // Finding nothing in either place is reported as a transient information note.
            if (PathItems.Count == 0)
            {
                AddNotification(NotificationType.Information, ResourceHandler.GetString("NoPathsFound"), false);
            }
        }

        private static IEnumerable<IConfigurationItem> Leaves(IConfigurationItem item)
        {
            var children = item.Items?.ToList();
            // An item with null or no children is a leaf; otherwise its children are expanded
            // recursively, so the items A, with children B and C, and D, with none, give B, C, D.
            return children == null || children.Count == 0 ? new[] { item } : children.SelectMany(Leaves);
        }

        /// <summary>
        /// Writes the edited meta paths with the state they had; TSS paths are shown only.
        /// </summary>
        private void Save()
        {
            var changed = PathItems.Where(IsChanged).ToList();
            var writer = ApplicationViewModel.GatewayFactory.GetWriter(MetaDomainId);
            var audit = ApplicationViewModel.AuditLog;
            foreach (var item in changed)
            {
                // Each change is written with the item's own State and Key, and the key and new
                // path are added to the audit entry.
                writer.AddValue("*-*", item.MetaDataItem.State, item.Key, item.FriendlyPath);
                audit.AddInformation(item.Key, item.FriendlyPath);
            }
            // The writer is flushed once, after all values are added and before the success audit
            // entry.
            writer.Flush();
            audit.Log(AuditStatus.Success, "Configuration", "PathTool-Save");
            AddNotification(NotificationType.Success, ResourceHandler.GetString("ConfigurationSaved"), false);
            // Searching again replaces the list with items built from the stored values.
            Search();
        }
    }
}
