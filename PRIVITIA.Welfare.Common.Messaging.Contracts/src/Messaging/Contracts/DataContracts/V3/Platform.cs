/*
 * Lists device platforms for registration; None is the zero default.
 */
namespace PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts.V3
{
    public enum Platform
    {
        None,
        IOS,
        Android,
        WindowsPhone
    }
}
