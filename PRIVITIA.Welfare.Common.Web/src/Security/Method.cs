/*
 * A plain settable record describing one method entry: key, display name, page, assembly type
 * info, security type, and flags for refresh, visibility and display in the untrusted zone. It has
 * no behaviour of its own.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PRIVITIA.Welfare.Common.Web.Security {
    public class Method {
        /// <summary>
        /// The string fields start as empty strings, so getters return "" rather than null until a
        /// setter stores something else.
        /// </summary>
        private string _assemblyTypeInfo = string.Empty;
        private string _displayName = string.Empty;
        private string _methodKey = string.Empty;
        private string _methodPage = string.Empty;
        private string _methodSecurityType = string.Empty;

        public Method() {
        }
        #region Properties

        /// <summary>
        /// Auto-properties with no initializer, so Refresh, Visible and ShowInUnTrustedZone start
        /// false.
        /// </summary>
        public bool Refresh { get; set; }

        /// <summary>
        /// internal
        /// external
        /// none
        /// </summary>
        public string MethodSecurityType {
            // The value is stored as given; nothing here checks it against the listed values.
            get {
                return _methodSecurityType;
            }
            set {
                _methodSecurityType = value;
            }
        }

        public string MethodPage {
            get {
                return _methodPage;
            }
            set {
                _methodPage = value;
            }
        }

        public string DisplayName {
            get {
                return _displayName;
            }
            set {
                _displayName = value;
            }
        }

        public string MethodKey {
            get {
                return _methodKey;
            }
            set {
                _methodKey = value;
            }
        }

        public string AssemblyTypeInfo {
            get {
                return _assemblyTypeInfo;
            }
            set {
                _assemblyTypeInfo = value;
            }
        }


        public bool Visible { get; set; }

        public bool ShowInUnTrustedZone { get; set; }
        #endregion
    }
}
