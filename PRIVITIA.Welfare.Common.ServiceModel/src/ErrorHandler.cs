/*
 * Turns what goes wrong around a service call into the suite's exceptions: a system exception is
 * reported to SysLog (the failed channel aborted) and comes back as a CommonException carrying
 * the log's correlation id; a fault detail becomes a sender FaultException.
 */
using System;
using System.ServiceModel;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public static class ErrorHandler
    {
        public static CommonException CreateFromSystemException(ICommunicationObject communicationObject, string source, string message, ExecutionContext context, Exception e)
        {
            return new CommonException(message, Report(communicationObject, source, message, context, e), e);
        }

        public static CommonException<T> CreateFromSystemException<T>(ICommunicationObject communicationObject, string source, string message, ExecutionContext context, Exception e)
        {
            return new CommonException<T>(message, CommonException.ErrorCode.NotSpecified, Report(communicationObject, source, message, context, e));
        }

        public static FaultException<TFault> CreateSenderException<TFault>(TFault fault) where TFault : V2.FaultContract
        {
            return new FaultException<TFault>(fault, new FaultReason(fault.ErrorMessage), FaultCodeFactory.CreateSenderFaultCode());
        }

        private static string Report(ICommunicationObject communicationObject, string source, string message, ExecutionContext context, Exception e)
        {
            if (communicationObject != null && communicationObject.State != CommunicationState.Closed)
            {
                communicationObject.Abort();
            }
            SysLogBase log = new SysLog(source, (IExecutionContext)context);
            return log.ReportError(message, e);
        }
    }
}
