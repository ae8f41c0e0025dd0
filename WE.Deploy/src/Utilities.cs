/*
 * Small helpers the deploy actions share: file operations that clear the read-only flag first,
 * a friendly exception message, a pair of values and the roles an IIS application may move between.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.Entities;

namespace WE.Deploy
{
    public static class FileUtil
    {
        public static void RemoveReadOnlyFlag(string path, ISysLogBase log)
        {
            if (!File.Exists(path))
            {
                return;
            }

            var attributes = File.GetAttributes(path);
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                log?.ReportDebug("Removing read-only flag from " + path);
                File.SetAttributes(path, attributes & ~FileAttributes.ReadOnly);
            }
        }

        public static void SetWriteableAndDelete(string path, ISysLogBase log)
        {
            RemoveReadOnlyFlag(path, log);
            File.Delete(path);
        }

        public static void SetWriteableAndCopy(string source, string destination, bool overwrite, ISysLogBase log)
        {
            RemoveReadOnlyFlag(destination, log);
            File.Copy(source, destination, overwrite);
        }

        /// <returns>false when the folder could not be deleted (e.g. a file in it is locked)</returns>
        public static bool TryDeleteFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }

                    Directory.Delete(path, true);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class ExceptionUtil
    {
        /// <summary>
        /// The message of the exception followed by the messages of its inner exceptions.
        /// </summary>
        public static string GetFriendlyMessage(Exception ex)
        {
            var messages = new List<string>();
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (!messages.Contains(e.Message))
                {
                    messages.Add(e.Message);
                }
            }

            return string.Join(" ", messages);
        }
    }

    public class Pair<T1, T2>
    {
        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; set; }
        public T2 Second { get; set; }
    }

    /// <summary>
    /// IIS applications marked movable may be moved between the web server roles.
    /// </summary>
    public static class IisAppMovableRolesUtil
    {
        private static readonly ArtifactRole[] MovableRoles = { ArtifactRole.Private, ArtifactRole.Intranet, ArtifactRole.Public };

        public static IEnumerable<string> GetAllMovableRoles()
        {
            return MovableRoles.Select(role => role.ToString());
        }

        public static IEnumerable<string> FilterMovableRoles(this IEnumerable<string> roles)
        {
            return (roles ?? Enumerable.Empty<string>())
                .Where(role => GetAllMovableRoles().Contains(role, StringComparer.OrdinalIgnoreCase))
                .ToList();
        }

        /// <returns>the <paramref name="roles"/> also found in <paramref name="expectedRoles"/> (case ignored)</returns>
        public static IEnumerable<string> MatchingRoles(this IEnumerable<string> roles, IEnumerable<string> expectedRoles)
        {
            return (roles ?? Enumerable.Empty<string>())
                .Intersect(expectedRoles ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public static bool HasMovableRoles(IEnumerable<string> roles)
        {
            return FilterMovableRoles(roles).Any();
        }
    }

    internal static class StringExtensions
    {
        /// <returns>the part after the last <paramref name="separator"/>, or the whole string when it has none</returns>
        public static string SubstringAfterLast(this string value, char separator)
        {
            var index = value.LastIndexOf(separator);
            return index < 0 ? value : value.Substring(index + 1);
        }
    }
}
