/*
 * Handler signature for sync sets, taking a sender object and SyncSetEventArgs.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public delegate void SyncSetDelegate(object sender, SyncSetEventArgs e);
}
