/*
 * Offers two diagnostic web methods. One reports the product name and file version read from the
 * attributes of the assembly that holds the running service class, plus an environment label. The
 * other returns whatever the overridable OnGetServiceDiagnostics builds, which by default reports
 * OK. ServiceInformation starts with empty strings, and ServiceDiagnostics starts with nulls.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Reflection;
using System.Configuration;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    [System.Serializable]
    public class ServiceInformation
    {
        public string ProductName
        {
            get { return m_productName; }
            set { m_productName = value; }
        }

        public string ServiceVersion
        {
            get { return m_serviceVersion; }
            set { m_serviceVersion = value; }
        }

        public string Environment
        {
            get { return m_environment; }
            set { m_environment = value; }
        }

        private string m_productName = "";
        private string m_serviceVersion = "";
        private string m_environment = "";
    }

    public class ServiceDiagnostics
    {
        private string m_diagnosticCode;
        private string m_diagnosticText;

        public string DiagnosticCode
        {
            get { return m_diagnosticCode; }
            set { m_diagnosticCode = value; }
        }

        public string DiagnosticText
        {
            get { return m_diagnosticText; }
            set { m_diagnosticText = value; }
        }
    }

    [WebService(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.DiagnosticService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class DiagnosticService : WebService
    {
        [WebMethod]
        public ServiceInformation GetServiceInformation()
        {
            ServiceInformation info = new ServiceInformation();

            // GetType() gives the most derived service class, so a subclass compiled into another
            // assembly reports that assembly's product and version, not this library's.
            Assembly assembly = Assembly.GetAssembly(this.GetType());
            // Indexing [0] throws IndexOutOfRangeException if the assembly has no AssemblyProduct
            // attribute; the file version lookup below behaves the same way.
            AssemblyProductAttribute productInfo = (AssemblyProductAttribute)assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
            info.ProductName = productInfo.Product;

            AssemblyFileVersionAttribute versionInfo = (AssemblyFileVersionAttribute)assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)[0];
            info.ServiceVersion = versionInfo.Version;

            // Only a missing setting falls back, so an empty Environment value is still returned
            // as is; the fallback is the machine name followed by the OS version string in square
            // brackets.
            if (ConfigurationManager.AppSettings["Environment"] != null)
            {
                info.Environment = ConfigurationManager.AppSettings["Environment"];
            }
            else
            {
                info.Environment = Environment.MachineName + "[" + Environment.OSVersion?.ToString() + "]";
            }

            return info;
        }

        [WebMethod]
        public ServiceDiagnostics GetServiceDiagnostics()
        {
            return this.OnGetServiceDiagnostics();
        }

        /// <summary>
        /// Public and virtual so a derived service can report its own code and text;
        /// GetServiceDiagnostics returns the result unchanged.
        /// </summary>
        public virtual ServiceDiagnostics OnGetServiceDiagnostics()
        {
            ServiceDiagnostics diagnostics = new ServiceDiagnostics();
            diagnostics.DiagnosticCode = "OK";
            diagnostics.DiagnosticText = "Service is operational";

            return diagnostics;
        }
            }
}
