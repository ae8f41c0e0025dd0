/*
 * Finds the .sql embedded resources under a namespace prefix and reads the last dotted segment of
 * each name as its version. It requires the versions to run 1, 2, 3 and so on with no gaps and
 * yields the scripts in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PRIVITIA.Welfare.Common;

namespace WE.Deploy.Maintenance
{
  public class SqlScriptLocator
  {
    public IEnumerable<SqlScript> LoadScripts(Assembly source, string namespaceFilter)
    {
      // LoadScripts is an iterator, so this lookup and the validation run, and can throw, only
      // when the result is first enumerated.
      var resourceNames = GetUpdateScriptResourceNames(source, namespaceFilter);
      int[] versions = GetOrderedVersions(resourceNames);
      ValidateVersionOrder(versions);

      foreach (int version in versions)
      {
        // The leading dot stops version 1 from matching a name ending in 11.sql. Sequential
        // validation leaves exactly one match per version.
        string resourceName = resourceNames.Single(x => x.EndsWith("." + version + ".sql"));

        using (Stream stream = source.GetManifestResourceStream(resourceName))
        using (var reader = new StreamReader(stream))
        {
          string content = reader.ReadToEnd();

          yield return new SqlScript(version, content);
        }
      }
    }

    private static void ValidateVersionOrder(int[] orderedVersions)
    {
      int latestVersion = 0;
      foreach (int version in orderedVersions)
      {
        // Versions must start at 1 and rise by one. The sequence 1, 2, 4 fails at 4, and 1, 1
        // fails at the second 1.
        if (version != latestVersion + 1)
        {
          throw new Exception($"Update scripts must be sequential! Previous version: {latestVersion}, currentVersion: {version}");
        }

        latestVersion = version;
      }
    }

    private static int[] GetOrderedVersions(ICollection<string> resourceNames)
    {
      var versions = new List<int>();
      foreach (string resourceName in resourceNames)
      {
        // Db.Scripts.7.sql becomes Db.Scripts.7, whose last segment 7 is the version; a
        // non-numeric segment throws.
        var parts = resourceName.Replace(".sql", "").Split('.');
        if (!int.TryParse(parts.Last(), out var version))
        {
          throw new Exception($"Invalid name for script: {resourceName}, name must be an integer representing db-version.");
        }

        versions.Add(version);
      }

      return versions.OrderBy(x => x).ToArray();
    }

    private static ICollection<string> GetUpdateScriptResourceNames(Assembly source, string namespaceFilter)
    {
      // The prefix is matched with a trailing dot, so the filter Db.Scripts does not pick up
      // Db.ScriptsOld resources.
      return source.GetManifestResourceNames()
        .Where(resourceName => resourceName.EndsWith(".sql"))
        .ToList().Where(x => x.StartsWith(namespaceFilter + ".")).ToArray();
    }
  }
}
