/*
 * Reads a five-column CSV definition list into DefinitionObject items and filters them by update
 * level. The constructors give ConvertToDefinitionObject to the CsvFileParser base as ConvertLine
 * and fix the level threshold once. When an install context is given, that threshold is lowered to
 * the last successful level of the existing installation. Each row then yields one of three
 * results: an object with trimmed fields and a mapped type, an object carrying a parse error, or a
 * skip.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class DefinitionFile : CsvFileParser<DefinitionObject>, IDefinitionFile
    {
        private readonly int _level;
        private readonly string _system;

        /// <summary>
        /// Without an install context the level is 0, which turns level filtering off.
        /// </summary>
        public DefinitionFile(Uri uri, string system = "", bool enumAll = false)
            : this(uri, null, 0, system, enumAll) { }

        public DefinitionFile(Uri uri, IInstallContext installContext, int level, string system = "", bool enumAll = false)
            : base(uri, enumAll)
        {
            ConvertLine = ConvertToDefinitionObject;
            _level = GetLevelToUse(installContext, level);
            _system = system;
        }

            public DefinitionFile(Stream stream, string system = "", bool enumAll = false)
                : this(stream, null, 0, system, enumAll) { }

        public DefinitionFile(Stream stream, IInstallContext installContext, int level, string system = "", bool enumAll = false)
            : base(stream, enumAll)
        {
            ConvertLine = ConvertToDefinitionObject;
            _level = GetLevelToUse(installContext, level);
            _system = system;
        }

        /// <summary>
        /// Picks the smaller of level and the recorded last successful level: level 5 with a last
        /// successful level of 3 gives 3, so rows from level 3 upward are kept, while level 2 with
        /// 3 stays 2.
        /// </summary>
        private static int GetLevelToUse(IInstallContext installContext, int level)
        {
            if (installContext == null)
            {
                return level;
            }

            if (installContext.ExistingInstallationInfo.LastSuccessfullLevel <= level)
            {
                return installContext.ExistingInstallationInfo.LastSuccessfullLevel;
            }
            return level;
        }

        private DefinitionObject ConvertToDefinitionObject(int position, string line, string[] columns, out bool skip)
        {
            skip = false;

            // A null column array yields an empty File object that holds the raw line and has no
            // Error.
            if (columns == null)
            {
                return new DefinitionObject
                {
                    FileName = string.Empty,
                    Update = string.Empty,
                    SourcePath = string.Empty,
                    TargetPath = string.Empty,
                    Type = DefinitionObjectType.File,
                    Error = string.Empty,
                    Line = line
                };
            }

            // Any column count other than five yields an error object instead of throwing;
            // position and _system go into the message.
            if (columns.Length != 5)
            {
                return new DefinitionObject
                {
                    FileName = string.Empty,
                    Update = string.Empty,
                    SourcePath = string.Empty,
                    TargetPath = string.Empty,
                    Type = DefinitionObjectType.File,
                    Error = String.Format("Parse error on linenumber {0} in system {1} (\"{2}\").", position, _system, line),
                    Line = line
                };
            }

            // Column order is name, level, source, target, type; column 1 is the update level.
            var currentLevel = VersionUtil.LevelToInt(columns[1].Trim());

            // A threshold of 0 keeps every row, a row level of 0 is always kept, and otherwise
            // rows below the threshold are skipped.
            if (_level == 0 || currentLevel == 0 || currentLevel >= _level)
            {
                return new DefinitionObject
                {
                    FileName = columns[0].Trim(),
                    Update = columns[1].Trim(),
                    SourcePath = columns[2].Trim(),
                    TargetPath = columns[3].Trim(),
                    Type = Map(columns[4].Trim()),
                    Error = string.Empty,
                    Line = line
                };
            }

            // Skipped rows return null with skip set, so the caller must check skip before using
            // the result.
            skip = true;
            return null;
        }

        /// <summary>
        /// Matching ignores case; "comserver" becomes Register, and any unknown or empty type falls
        /// back to File.
        /// </summary>
        private static DefinitionObjectType Map(string type)
        {
            switch (type.ToLower())
            {
                case "comserver":
                    return DefinitionObjectType.Register;
                case "flowmodule":
                    return DefinitionObjectType.FlowModule;
                case "windowsservice":
                    return DefinitionObjectType.WindowsService;
                case "web":
                    return DefinitionObjectType.Web;
                case "xtensionapp":
                    return DefinitionObjectType.XtensionApp;
                case "batch":
                    return DefinitionObjectType.Batch;
                case "application":
                    return DefinitionObjectType.Application;
                case "database":
                    return DefinitionObjectType.Database;
                case "import":
                    return DefinitionObjectType.Import;
                default:
                    return DefinitionObjectType.File;
            }
        }
    }
}
