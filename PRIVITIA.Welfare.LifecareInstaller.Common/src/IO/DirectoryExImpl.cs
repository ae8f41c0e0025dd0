/*
 * Deletes a directory tree through an injected IOs, so file-system calls can be swapped out; the
 * parameterless constructor uses a real Os. Deletion is depth-first: files first, then each
 * subdirectory recursively, then the emptied directory itself.
 */
using System.IO;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.IO
{
  // ReSharper disable ArrangeThisQualifier
  public class DirectoryExImpl : IDirectoryEx
  {
    private readonly IOs _os;

    public DirectoryExImpl(IOs os)
    {
        _os = os;
    }

    public DirectoryExImpl():this(new Os())
    {
        
    }

    public void DeleteRecursive(string path)
    {
      if (!_os.Directory.Exists(path))
        return;

      foreach (var file in _os.Directory.GetFiles(path))
      {
        // Resetting attributes to Normal clears flags such as read-only before the delete.
        _os.File.SetAttributes(file, FileAttributes.Normal);
        _os.File.Delete(file);
      }

      foreach (var subDir in _os.Directory.GetDirectories(path))
      {
        this.DeleteRecursive(subDir);
      }

      _os.Directory.Delete(path);
    }

  }
  // ReSharper restore ArrangeThisQualifier
}
