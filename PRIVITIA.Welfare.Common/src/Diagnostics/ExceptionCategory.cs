namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Categories of failures, given as the error code of a CommonException.
    /// </summary>
    public static class ExceptionCategory
    {
        /// <summary>
        /// A security check failed; the same code as CommonException.ErrorCode.AccessDenied.
        /// </summary>
        public const int Security = CommonException.ErrorCode.AccessDenied;
    }
}
