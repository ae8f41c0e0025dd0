/*
 * Contract that imports one script file, given by path, for a meta domain and a TSS domain.
 */
using PRIVITIA.Welfare.Common.Data;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL
{
    public interface IImpScriptImportEngine
    {
        void Import(string metaDomain, string tssDomain, string scriptPath);
    }
}
