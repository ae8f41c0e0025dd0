/*
 * Returns an artifact value as a string each time Get is called.
 */
namespace WE.Api.Client.Providers.Artifact
{
    public interface IArtifactProvider
    {
        string Get();
    }
}
