/*
 * Supplies the current UTC time, local time and date through one replaceable interface.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System;

    public interface IDateTime
    {
        DateTime UtcNow { get; }        
        
        DateTime Now { get; }

        DateTime Today { get; }
    }
}
