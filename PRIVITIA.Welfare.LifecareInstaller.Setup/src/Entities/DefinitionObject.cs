using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public static class DefinitionObjectUtil
    {
        public static string CreateLine(this string line)
        { 
            return line.SubstringBeforeNth(';', 1) + ";;" + line.SubstringAfterNth(';', 2); 
        }
    }

    public class DefinitionObject
    {
        private string _line;
        /// <summary>
        /// The actual file that is to be overwritten
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// If false only install if it does not exists, if true overwrite
        /// If a number overwrite if existing version is lower (alphabetically)
        /// This number will be used as a incremental number and ordering (lowest to highest)
        /// the helps sorting out what files are to be installed.
        /// </summary>
        public string Update { get; set; }
        /// <summary>
        /// Path in the appsetupfiles folder
        /// </summary>
        public string SourcePath { get; set; }
        /// <summary>
        /// Path of destination system, but its without root path which is unknown at compile time
        /// </summary>
        public string TargetPath { get; set; }
        public DefinitionObjectType Type { get; set; }
        public string Error { get; set; }

        public string Line
        {
            get
            {
                if (_line != null) return _line;

                var type = (Type == DefinitionObjectType.File) ? "" : Type.ToString();
                return FileName + ";" + Update + ";" + SourcePath + ";" + TargetPath + ";" + type;
            }
            set { _line = value; }
        }
    }
}
