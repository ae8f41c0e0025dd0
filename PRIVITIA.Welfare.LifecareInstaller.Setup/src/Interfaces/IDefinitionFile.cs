using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    /// <summary>The objects (files, services, scripts...) a system's definition file lists.</summary>
    public interface IDefinitionFile : IEnumerable<DefinitionObject>, IDisposable
    {
        List<string> ErrorList { get; }
    }
}
