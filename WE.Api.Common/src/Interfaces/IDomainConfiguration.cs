/*
 * Exposes a reader and a writer for domain-level configuration, plus the flush operation inherited
 * from IFlushable.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Interfaces;

namespace WE.Api.Common.Interfaces
{
    public interface IDomainConfiguration:IFlushable
    {
        IConfigurationReader2 DomainReader { get; }
        IConfigurationWriter DomainWriter { get; }
    }
}
