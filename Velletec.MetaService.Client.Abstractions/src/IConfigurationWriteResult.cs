/*
 * What a writer's TryFlushAsync hands back beside its success flag. No caller here reads anything
 * from it, so it declares no members.
 */
namespace Velletec.MetaService.Client.Abstractions
{
    public interface IConfigurationWriteResult
    {
    }
}
