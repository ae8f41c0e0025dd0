/*
 * One update script's SQL text together with its version number.
 */
namespace WE.Deploy.Maintenance
{
  public class SqlScript
  {
    public SqlScript(int versionNumber, string content)
    {
      VersionNumber = versionNumber;
      Content = content;
    }

    public int VersionNumber { get; }

    public string Content { get; }
  }
}
