using System.IO;
using System.Text;
using System.Xml.Serialization;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Migrate
{
    /// <summary>
    /// Reads and writes a mib configuration as &lt;name&gt;.mib.xml in the configuration directory. Loading a
    /// missing file gives null. The old and the current format are one model (MibConfig), so one repository
    /// serves the migration and the installer.
    /// </summary>
    public class XmlMibRepository : Migrate.Interfaces.IMibConfigRepository, Setup.Interfaces.IMibConfigRepository
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(MibConfig));

        private readonly string _basePath;

        public XmlMibRepository(string basePath)
        {
            _basePath = basePath;
        }

        private string GetPath(string name) => Path.Combine(_basePath, name + ".mib.xml");

        public MibConfig Load(string name)
        {
            var path = GetPath(name);
            if (!File.Exists(path))
            {
                return null;
            }

            using (var stream = File.OpenRead(path))
            {
                return (MibConfig)Serializer.Deserialize(stream);
            }
        }

        public void Save(string name, MibConfig config)
        {
            Directory.CreateDirectory(_basePath);
            using (var writer = new StreamWriter(GetPath(name), false, Encoding.UTF8))
            {
                Serializer.Serialize(writer, config);
            }
        }
    }
}
