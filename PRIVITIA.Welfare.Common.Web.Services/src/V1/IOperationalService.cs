using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Web.Services;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Web.Services.Entities;

namespace PRIVITIA.Welfare.Common.Web.Services.V1
{
    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public interface IOperationalService
    {
        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/GetServiceContractVersion")]
        [WebMethod]
        string GetServiceContractVersion();

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/GetHostInformation")]
        [WebMethod]
        HostInformation GetHostInformation();

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/GetApplicationInformation")]
        [WebMethod]
        ApplicationInformation GetApplicationInformation();

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/GetSystemInformation")]
        [WebMethod]
        SystemInformation GetSystemInformation();

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/PerformDiagnostics")]
        [WebMethod]
        DiagnosticsResult PerformDiagnostics();

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/ResetConfiguration")]
        [WebMethod]
        OperationResult ResetConfiguration(String domain);

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/ResetAllConfiguration")]
        [WebMethod]
        OperationResult ResetAllConfiguration();

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/Install")]
        [WebMethod]
        InstallationResult Install(String parameters);

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/GetInstallationParameters")]
        [WebMethod]
        string GetInstallationParameters();

        [OperationContract(Action = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService/ResetHostConfiguration")]
        [WebMethod]
        void ResetHostConfiguration();
    }

    #region Supporting DataType

    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public enum InstallationState
    {
        /// <summary>The installation or a certain name for the components has not been provided.</summary>
        [EnumMember]
        NotSupported,
        /// <summary>The named installations where not checked or the installation was not run.</summary>
        [EnumMember]
        NotExecuted,
        /// <summary>The installation was a success and there is no additional information available.</summary>
        [EnumMember]
        Success,
        /// <summary>The installation was a success and there is some addittional information available.</summary>
        [EnumMember]
        SuccessWithInfo,
        /// <summary>The installation was a failure.</summary>
        [EnumMember]
        Failure,
        /// <summary>The step is running (as PRIVITIA.Welfare.Common.Installers.InstallationState).</summary>
        [EnumMember]
        Running,
        /// <summary>The step has run to its end (as PRIVITIA.Welfare.Common.Installers.InstallationState).</summary>
        [EnumMember]
        Completed
    }

    #endregion
}
