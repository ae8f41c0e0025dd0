/*
 * Database recovery models, spelled as SQL Server names them.
 */
namespace WE.Deploy.Entities
{
    public enum DatabaseRecoveryModel
    {
        FULL,
        BULK_LOGGED,
        SIMPLE
    }
}
