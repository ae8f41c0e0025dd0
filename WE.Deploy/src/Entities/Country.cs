/*
 * Countries an artifact applies to; Unknown = 0 is the default value.
 */
namespace WE.Deploy.Entities
{
    public enum Country
    {
        Unknown = 0, 
        SE = 1,
        FI = 2,
        NO = 3
    }
}
