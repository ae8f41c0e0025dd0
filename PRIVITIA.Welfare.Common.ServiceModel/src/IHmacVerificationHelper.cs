using System;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    /// <summary>Helper interface to properly verify HMAC header values.</summary>
    public interface IHmacVerificationHelper
    {
        /// <summary>Report an error.</summary>
        /// <param name="logMessage"></param>
        /// <param name="ex"></param>
        void ReportError(string logMessage, Exception ex = null);

        /// <summary>Report debug information.</summary>
        /// <param name="logMessage"></param>
        void ReportDebug(string logMessage);

        /// <summary>Is the use of HMAC disabled?</summary>
        /// <returns></returns>
        bool HasDoNotUseHmacFeatureOnSystem();

        /// <summary>Gets the HMAC certificate key.</summary>
        /// <returns></returns>
        byte[] GetCertificateKey();
    }
}
