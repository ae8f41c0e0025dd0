/*
 * IIS pool pipeline mode; Integrated = 0 is the default value.
 */
namespace WE.Deploy.Entities
{
    public enum IisPipelineType
    {
        Integrated,
        Classic
    }
}
