/*
 * Status words and the version string the commands put into their replies. The lookup commands
 * start their results with StatusEmpty and then add objects. StatusVersion and Version make up the
 * version reply, and Version is also reported by the stats command.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public static class Constants
    {
        public const string Version = "2";
        public const string StatusBadClass = "BADCLASS";
        public const string StatusClientError = "CLIENT_ERROR";
        public const string StatusDeleted = "DELETED";
        public const string StatusEmpty = "";
        public const string StatusExists = "EXISTS";
        public const string StatusNotFound = "NOT_FOUND";
        public const string StatusNotStored = "NOT_STORED";
        public const string StatusOk = "OK";
        public const string StatusQuit = "QUIT";
        public const string StatusServerError = "SERVER_ERROR";
        public const string StatusStored = "STORED";
        public const string StatusTouched = "TOUCHED";
        public const string StatusVersion = "VERSION";
    }
}
