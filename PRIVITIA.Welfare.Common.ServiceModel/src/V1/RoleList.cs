/*
 * Data contract that wraps a string array of roles in the V1 namespace.
 */
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
    [DataContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1")]
    public class RoleList
    {
        [DataMember]
        public string[] Array { get; set; }

        /// <summary>
        /// Stores the given array reference itself, so a null argument or later changes by the
        /// caller show through.
        /// </summary>
        public RoleList(string[] roles)
        {
            Array = roles;
        }
    }
}
