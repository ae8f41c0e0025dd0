/*
 * Collects setup actions through a family of Add overloads that fill in defaults: the handler's
 * server role, no installation-type filter and Critical importance. All of them end in one private
 * Add that applies the filters. Run executes the kept actions in order, passing each a running
 * step offset and the grand total so progress is reported on one scale. For actions that do not
 * report their own steps, Run raises OnActionProgress before and after them. Count, IsEmpty and
 * VerifyDependencies read the same list, so they reflect only actions that passed the filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    /// Holds the actions of one installation phase of a system installer and runs them in the order added.
    /// An action is only taken when it wants to be added, this server has one of its server roles and,
    /// when installation types are given, the installation has one of them.
    /// A failing Critical action stops the phase (BreakingFailure), a failing Important action makes the
    /// phase fail but the following actions still run, a failing Normal action is logged as a warning.
    /// </summary>
    public class ActionHandler
    {
        /// <summary>
        /// A list of pairs keeps insertion order, which Run follows, and accepts the same action
        /// more than once.
        /// </summary>
        private readonly List<KeyValuePair<IAction, ActionImportance>> _actions = new List<KeyValuePair<IAction, ActionImportance>>();
        private readonly InstallContext _installContext;
        private readonly ServerRole _defaultServerRole;
        private readonly InstallationAction _installationAction;

        public ActionHandler(InstallContext installContext, ServerRole defaultServerRole, InstallationAction installationAction)
        {
            _installContext = installContext;
            _defaultServerRole = defaultServerRole;
            _installationAction = installationAction;
        }

        private ILog Log => _installContext.Log;

        /// <summary>Number of progress steps of the actions held.</summary>
        public int Count => _actions.Sum(a => a.Key.GetStepCount());

        /// <summary>
        /// Counts actions, not steps: a handler holding only zero-step actions is not empty even
        /// though Count is 0.
        /// </summary>
        public bool IsEmpty() => _actions.Count == 0;

        /// <summary>
        /// Overloads without a role use the handler's default role, and those without an importance
        /// use Critical, so any failure of such an action stops the phase.
        /// </summary>
        public void Add(IAction action) => Add(action, _defaultServerRole, null, ActionImportance.Critical);

        public void Add(IAction action, ActionImportance importance) => Add(action, _defaultServerRole, null, importance);

        public void Add(IAction action, ServerRole serverRole) => Add(action, serverRole, null, ActionImportance.Critical);

        public void Add(IAction action, ServerRole serverRole, ActionImportance importance) => Add(action, serverRole, null, importance);

        public void Add(IAction action, InstallationType installationType) => Add(action, _defaultServerRole, installationType, ActionImportance.Critical);

        public void Add(IAction action, InstallationType installationType, ActionImportance importance) => Add(action, _defaultServerRole, installationType, importance);

        /// <summary>Adds the action for these installation types only when shouldAdd holds.</summary>
        public void Add(IAction action, InstallationType installationType, bool shouldAdd)
        {
            // When shouldAdd is false, the action is dropped before ShouldBeAdded or any role
            // check runs.
            if (shouldAdd)
            {
                Add(action, installationType);
            }
        }

        public void Add(IAction action, ServerRole serverRole, InstallationType installationType) => Add(action, serverRole, installationType, ActionImportance.Critical);

        /// <summary>
        /// The cast selects the private nullable overload; without it, this call would resolve to
        /// itself and recurse forever.
        /// </summary>
        public void Add(IAction action, ServerRole serverRole, InstallationType installationType, ActionImportance importance) => Add(action, serverRole, (InstallationType?)installationType, importance);

        private void Add(IAction action, ServerRole serverRole, InstallationType? installationType, ActionImportance importance)
        {
            // A null action, or one that declines, is skipped without a log entry, so callers may
            // pass actions whose preconditions fail.
            if (action == null || !action.ShouldBeAdded())
            {
                return;
            }

            var parameters = _installContext.InstallationParameters;
            // ServerRole.None turns the role check off; otherwise HasAnyOfRoles decides for this
            // server and the action is dropped when it fails.
            if (serverRole != ServerRole.None && !parameters.HasAnyOfRoles(parameters.GetThisServer(), serverRole))
            {
                return;
            }

            // Flag intersection: with an installation type holding flags A and B, a filter of B
            // leaves B and keeps the action, while a filter of C alone gives None and drops it.
            if (installationType.HasValue && (parameters.GetInstallationType() & installationType.Value) == InstallationType.None)
            {
                return;
            }

            _actions.Add(new KeyValuePair<IAction, ActionImportance>(action, importance));
        }

        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            // A null from an action counts as no items. ToList runs every check now instead of on
            // enumeration.
            return _actions.SelectMany(a => a.Key.VerifyDependencies() ?? Enumerable.Empty<ParameterItem>()).ToList();
        }

        public ActionHandlerResult Run()
        {
            var result = ActionHandlerResult.Success;
            // Step counts are read once, so the total and every offset use the same figures for
            // the whole run.
            var stepCounts = _actions.Select(a => a.Key.GetStepCount()).ToList();
            var total = stepCounts.Sum();
            var offset = 0;

            for (var i = 0; i < _actions.Count; i++)
            {
                var entry = _actions[i];
                var action = entry.Key;
                var stepCount = stepCounts[i];
                // Actions that handle their step count report progress themselves from offset and
                // total. For the others, the handler reports the start here and the end after the
                // run.
                if (!action.ShouldHandleStepCount)
                {
                    _installContext.OnActionProgress?.Invoke(action.Description, _installationAction, offset, total);
                }

                try
                {
                    Log.TraceMsg(LogEventType.Start, "{0}", action.Description);
                    // Example: with step counts 2, 0 and 3, the actions receive offsets 0, 2 and 2
                    // with a total of 5.
                    action.Run(_installationAction, offset, total);
                    Log.TraceMsg(LogEventType.Stop, "{0}", action.Description);
                }
                catch (Exception e)
                {
                    switch (entry.Value)
                    {
                        case ActionImportance.Critical:
                            Log.TraceMsg(LogEventType.Error, e, "{0} failed: {1}", action.Description, e.Message);
                            // Returns at once: the later actions do not run, and the closing
                            // progress report for this action is skipped.
                            return ActionHandlerResult.BreakingFailure;
                        case ActionImportance.Important:
                            Log.TraceMsg(LogEventType.Error, e, "{0} failed: {1}", action.Description, e.Message);
                            // Once set, Failure stays; later successes do not change it back to
                            // Success.
                            result = ActionHandlerResult.Failure;
                            break;
                        default:
                            Log.TraceMsg(LogEventType.Warning, e, "{0} failed: {1}", action.Description, e.Message);
                            break;
                    }
                }

                // Reached after a success or a non-Critical failure, so progress moves past failed
                // actions too.
                offset += stepCount;
                if (!action.ShouldHandleStepCount)
                {
                    _installContext.OnActionProgress?.Invoke(action.Description, _installationAction, offset, total);
                }
            }

            return result;
        }
    }
}
