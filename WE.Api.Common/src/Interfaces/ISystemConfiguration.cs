/*
 * System-level counterpart of the domain configuration: a reader, a writer, and the flush
 * operation from IFlushable.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Interfaces;

namespace WE.Api.Common.Interfaces
{
    public interface ISystemConfiguration:IFlushable
    {
        IConfigurationReader2 SystemReader { get; }
        IConfigurationWriter SystemWriter { get; }
    }
}
