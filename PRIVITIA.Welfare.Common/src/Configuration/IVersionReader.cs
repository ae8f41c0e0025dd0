/*
 * Tells whether a version is present and reads it as a string.
 */
namespace PRIVITIA.Welfare.Common.Configuration
{
    public interface IVersionReader
    {
        bool HasVersion { get; }

        string ReadVersion();
    }
}
