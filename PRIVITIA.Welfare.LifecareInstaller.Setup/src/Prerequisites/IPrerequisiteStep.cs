/*
 * A prerequisite check that raises property-change notifications, exposes its status, exception
 * and instructions, names its dependencies, and can be validated and reset; minimumTicks defaults
 * to 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public interface IPrerequisiteStep : INotifyPropertyChanged
    {
        Exception Exception { get; }

        PrerequisiteStepStatus Status { get; }

        string Name { get; }

        string Instructions { get; }

        IEnumerable<string> Dependencies { get; }

        bool Validate(long minimumTicks = 0);

        void Reset();
    }
}
