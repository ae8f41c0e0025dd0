/*
 * Application exception with a numeric error id and an optional correlation id. Constructors
 * differ only in which of message, error id, correlation id and inner exception they set; the
 * error id defaults to NotSpecified and the correlation id stays null. CreateFromSystemException
 * reports to SysLog first and keeps the id it returns. Both fields are saved and restored through
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common
{
    [Serializable()]
    public class CommonException : ApplicationException
    {
        /// <summary>
        /// Error ids are grouped by range: general ones below 100, bus proxy ones from 101, bus
        /// channel ones from 201.
        /// </summary>
        public static class ErrorCode
        {
            public const int NotSpecified = 0;
            public const int InvalidArgument = 1;
            public const int AlreadyExist = 2;
            public const int DoesNotExist = 3;
            public const int AccessDenied = 4;
            //Start 100
            public const int BusProxyNoServiceAvailable = 101;
            //Start 200
            public const int BusChannelLost = 201;
            public const int BusChannelNotFound = 202;
        }

        private int m_errorId;
        private string m_correlationId;
        
        public int ErrorId
        {
            get { return m_errorId; }
            set { m_errorId = value; }
        }

        public string CorrelationId
        {
            // A null correlation id is reported as an empty string.
            get { return m_correlationId ?? string.Empty; }
        }

        public bool IsLogged
        {
            get 
            {
                // The exception counts as logged only when the id is non-empty and holds no space,
                // so free text stored as the id reads as not logged.
                return !string.IsNullOrEmpty(m_correlationId) && !m_correlationId.Contains(" ");
            }
        }

        public static string MessageAndCorrelationId(string message, string correlationId)
        {
            // For example, message "Save failed" and id "abc" give "Save failed Id: abc".
            return message + " Id: " + correlationId;
        }

        public static CommonException CreateFromSystemException(string source, string message, ExecutionContext context, Exception e)
        {            
            // Logging happens before construction, so the exception carries whatever id
            // ReportError returned for this message.
            SysLog log = new SysLog(source, context);
            string correlationId = log.ReportError(message, e);            
            
            return new CommonException(message, correlationId, e);
        }

		public CommonException()
		{
			ErrorId = ErrorCode.NotSpecified;
		}

		public CommonException(string message) : base(message)
		{
			ErrorId = ErrorCode.NotSpecified;
		}

        public CommonException(string message, string correlationId) : base(message)
		{
            ErrorId = ErrorCode.NotSpecified;
            m_correlationId = correlationId;
		}

		public CommonException(string message, int errorCode) : base(message)
		{
			ErrorId = errorCode;
		}

        public CommonException(string message, int errorCode, string correlationId) : base(message)
        {
            ErrorId = errorCode;
            m_correlationId = correlationId;
        }

        public CommonException(string message, Exception inner) : base(message, inner)
		{
			ErrorId = ErrorCode.NotSpecified;
		}

        public CommonException(string message, string correlationId, Exception inner) : base(message, inner)
		{
			ErrorId = ErrorCode.NotSpecified;
            m_correlationId = correlationId;
        }

        public CommonException(string message, string correlationId, int errorCode, Exception inner)
            : base(message, inner)
		{
			ErrorId = errorCode;
            m_correlationId = correlationId;
        }

        public CommonException(string message, int errorCode, Exception inner)
            : base(message, inner)
        {
            ErrorId = errorCode;
        }

		public CommonException(Exception inner): base("See inner exception", inner) {
			ErrorId = ErrorCode.NotSpecified;
		}

		protected CommonException(SerializationInfo info, StreamingContext context):base(info, context) {
			ErrorId = info.GetInt32("ErrorCode");
			// Reads the two values under the names GetObjectData writes; data saved without them
			// makes this constructor throw.
			m_correlationId = info.GetString("CorrelationId");
		}
		
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info==null)
				throw new ArgumentNullException("info");

			base.GetObjectData(info,context);
			info.AddValue("ErrorCode", ErrorId);
            // Writes the property rather than the field, so a null id comes back as an empty
            // string after a round trip.
            info.AddValue("CorrelationId", CorrelationId);
		}
    }
}
