namespace PRIVITIA.Welfare.Common
{
    /// <summary>
    /// The error ids (CommonException.ErrorId) that callers map to faults, numbered as the
    /// throwers set them: CommonException.ErrorCode's constants and Security.StatusCode.
    /// </summary>
    public enum ErrorCode
    {
        InvalidArgument = CommonException.ErrorCode.InvalidArgument,
        /// <summary>CommonException.ErrorCode.DoesNotExist</summary>
        NotFound = CommonException.ErrorCode.DoesNotExist,
        Unauthorized = (int)Security.StatusCode.Unauthorized
    }
}
