/*
 * Contract for import package records: read one by name or all of them, store one with Set, and
 * Load from or Save to a stream. Load reports its result as an int.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using WE.Deploy.Contracts;
using PRIVITIA.Welfare.Common.Data;
using Newtonsoft.Json;
using PRIVITIA.Welfare.Common.TSS;

namespace WE.Deploy.DAL
{
    public interface IImportPackageRepository
    {
        ImportPackageInfo Get(string importPackage);
        IEnumerable<ImportPackageInfo> Get();
        void Set(ImportPackageInfo importPackage);
        int Load(Stream stream);
        void Save(Stream stream);
    }
}
