using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    /// <summary>The files and folders a delete-files file lists for removal.</summary>
    public interface IDeleteFilesFile : IEnumerable<DeleteFileObject>, IDisposable
    {
        List<string> ErrorList { get; }
    }
}
