/*
 * Explicit values fix the numbers 0 to 5; an unset SearchType is Node.
 */
namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    public enum SearchType
    {
        Node = 0,
        Key = 1,
        Value = 2,
        All = 3,
        DisplayName = 4,
        DisplayNameOrKey = 5
    }
}
