/*
 * Thread-safe cancel flag: one thread asks for a cancel, the running export checks it between items.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Log
{
  public class CancelHandler
  {
    private volatile bool _cancelled;

    public void Cancel()
    {
      _cancelled = true;
    }

    public void Reset()
    {
      _cancelled = false;
    }

    public bool IsCancelled()
    {
      return _cancelled;
    }
  }
}
