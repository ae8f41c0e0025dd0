/*
 * An HTTP path (URL reservation) that netsh manages, and the user it is reserved for.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    public class NetshPath
    {
        public string Path { get; set; }
        public string User { get; set; }
    }
}
