/*
 * Contract for a database's version record: read the latest, mark a version succeeded or failed,
 * update one with who added it, and build a recover message for a failed version.
 */
namespace WE.Deploy.Maintenance
{
    public interface IDbVersion
    {
        DbVersion GetLatestVersion();
        void SetSucceededVersion(int version);
        void SetFailedVersion(int version);
        void UpdateDatabaseVersion(int version, bool succeeded, string addedBy);
        string GetRecoverDbMessage(int failedVersion);
    }
}
