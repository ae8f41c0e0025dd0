/*
 * Outcome of applying update scripts: the version reached or failed on, whether it succeeded, and
 * a message.
 */
namespace WE.Deploy.Maintenance
{
  public class ScriptResult
  {
    public ScriptResult(int versionNumber, bool success, string message)
    {
      VersionNumber = versionNumber;
      Success = success;
      Message = message;
    }

    public int VersionNumber { get; }

    public bool Success { get; }

    public string Message { get; }
  }
}
