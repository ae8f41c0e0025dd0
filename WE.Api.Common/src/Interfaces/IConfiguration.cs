/*
 * Joins IDomainConfiguration and ISystemConfiguration into one interface without members of its
 * own.
 */
namespace WE.Api.Common.Interfaces
{
    public interface IConfiguration : IDomainConfiguration, ISystemConfiguration
    {
    }
}
