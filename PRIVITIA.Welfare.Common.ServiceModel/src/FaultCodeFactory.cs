/*
 * Fault codes of the suite's faults (sender or receiver, FaultContract in the V2 namespace) and
 * the error ids the identity provider reports.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public static class FaultCodeFactory
    {
        public static FaultCode CreateSenderFaultCode()
        {
            return FaultCode.CreateSenderFaultCode(Constants.FaultContract, Constants.HeaderNamespaceV2);
        }

        public static FaultCode CreateReceiverFaultCode()
        {
            return FaultCode.CreateReceiverFaultCode(Constants.FaultContract, Constants.HeaderNamespaceV2);
        }
    }

    /// <summary>
    /// Error ids the identity provider reports; the values follow CommonException.ErrorCode.
    /// </summary>
    public enum ErrorId
    {
        InvalidArgument = 1,
        ArtifactDoesntExist = 3
    }
}
