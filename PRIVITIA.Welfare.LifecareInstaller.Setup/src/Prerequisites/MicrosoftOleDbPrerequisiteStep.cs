using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class MicrosoftOleDbPrerequisiteStep : BasePrerequisiteStep
    {
        private const string MsOleDbDriver = "Microsoft OLE DB Driver for SQL Server";
        private const string MsOleDbDriverVersion = "18.2.1.0";

        public override string Name
        {
            get { return "Microsoft OLE DB Driver validation."; }
        }

        public override IEnumerable<string> Dependencies
        {
            get { return new List<string> { "Microsoft OLE DB Driver for SQL Server is required to be installed" }; }
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            // Takes the first entry whose Name contains the driver name, using an ordinal,
            // case-sensitive Contains. If several matching entries exist, only the first one is
            // compared.
            var version = InstalledApplicationsWithVersion.FirstOrDefault(key => key.Name.Contains(MsOleDbDriver));
            if (version != null)
            {
                if (Compare(version.Version, MsOleDbDriverVersion) >= 0)
                {
                    return PrerequisiteStepStatus.Valid;
                }
                InstructionList.Add("You have a Microsoft OLE DB Driver for SQL Server version that is not supported." + System.Environment.NewLine + "Please install version 18.2.1.0 or newer.");
                return PrerequisiteStepStatus.Invalid;
            }

            InstructionList.Add("You have not installed Microsoft OLE DB Driver for SQL Server." + System.Environment.NewLine + "Please install version 18.2.1.0 or newer.");
            return PrerequisiteStepStatus.Invalid;
        }

        public static int Compare(string versionA, string versionB)
        {
            var listA = global::PRIVITIA.Welfare.Common.StringUtil.SplitToListType<int>(versionA, new[] { "." });
            var listB = global::PRIVITIA.Welfare.Common.StringUtil.SplitToListType<int>(versionB, new[] { "." });

            while (listA.Count < listB.Count)
                listA.Add(0);

            while (listB.Count < listA.Count)
                listB.Add(0);

            for (int i = 0; i < listA.Count; i++)
            {
                if (listA[i] > listB[i])
                    return 1;
                else if (listB[i] > listA[i])
                    return -1;
            }

            return 0;
        }
    }
}
