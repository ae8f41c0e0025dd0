/*
 * Handler signature for sync removals, taking a sender object and SyncRemoveEventArgs.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public delegate void SyncRemoveDelegate(object sender, SyncRemoveEventArgs e);
}
