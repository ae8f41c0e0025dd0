/*
 * Values kept per user (and context) in a domain, stored as text through a serializer; without
 * one the implementation picks its default.
 */
using System.Threading.Tasks;

namespace Velletec.MetaService.Client.Abstractions
{
    public interface IUserConfiguration
    {
        Task<T> GetAsync<T>(string key, IStringSerializer<T> serializer = null);

        Task SetAsync<T>(string key, T value, IStringSerializer<T> serializer = null);
    }
}
