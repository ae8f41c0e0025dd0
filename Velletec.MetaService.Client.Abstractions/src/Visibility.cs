/*
 * Where a value comes from and who sees it: the default for everyone, a user's own value, or a
 * value set locally.
 */
namespace Velletec.MetaService.Client.Abstractions
{
    public enum Visibility
    {
        Default,
        User,
        Local
    }
}
