/*
 * Contract for a log of task names grouped by PrmLogFunction. AddTask records a name under a
 * function, and GetTasks returns that function's names as a HashSet, so repeated names collapse to
 * one. It also exposes the current version and the installation and customer types.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Contracts;
using PRIVITIA.Welfare.Common.Web.Services;

namespace WE.Deploy.DAL
{
    public interface IPrmLogRepository
    {
        string CurrentVersion { get; }
        IEnumerable<string> InstallationType { get; }
        IEnumerable<string> CustomerType { get; }
        void AddTask(string task, PrmLogFunction function);
        HashSet<string> GetTasks(PrmLogFunction function);
    }

    /// <summary>
    /// Values number from 0 in declaration order, Version = 0 through Rebase = 5.
    /// </summary>
    public enum PrmLogFunction
    {
        Version,
        Upgrade,
        FixOnce,
        /// <summary>A repeatable fix, run every time its task is met.</summary>
        Fix,
        FixRecept,
        Rebase
    }
}
