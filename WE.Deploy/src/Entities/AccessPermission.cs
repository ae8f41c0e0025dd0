/*
 * Holds one file-system access rule as XML-serializable data. It pairs a path with its rights, its
 * allow or deny type and its inheritance and propagation flags, and by default it is an allow rule
 * with no inheritance on an empty path.
 */
using System.Security.AccessControl;
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common;

namespace WE.Deploy.Entities
{
    [XmlRoot("AccessPermission")]
    public class AccessPermission 
    {
        public AccessPermission()
        {
            Path = string.Empty;
            AccessControlType = AccessControlType.Allow;
            InheritanceFlags = InheritanceFlags.None;
            PropagationFlags = PropagationFlags.None;
        }

        public string Path { get; set; }
        public AccessControlType AccessControlType { get; set; }
        /// <summary>
        /// The constructor leaves this unset, so it starts as zero, which grants no rights.
        /// </summary>
        public FileSystemRights FileSystemRights { get; set; }
        public InheritanceFlags InheritanceFlags { get; set; }
        public PropagationFlags PropagationFlags { get; set; }
    }
}
