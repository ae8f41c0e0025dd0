/*
 * Contract for a component that takes a WCF binding and returns the binding to use.
 */
using System.ServiceModel.Channels;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public interface IBindingConfigurator
    {
        Binding Configure(Binding binding);
    }
}
