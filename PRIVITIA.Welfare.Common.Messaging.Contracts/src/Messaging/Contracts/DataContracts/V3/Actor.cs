/*
 * Lists actor kinds for device registration; None is the zero default.
 */
namespace PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts.V3
{
    public enum Actor
    {
        None,
        Professional,
        Client,
        Relative
    }
}
