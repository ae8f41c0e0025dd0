/*
 * Supplies the ambient execution context from ExecutionContextLocator; Get is virtual so a
 * subclass can supply another source.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel;

namespace WE.Api.Client.Providers
{
    public class ExecutionContextProvider :
        IProvider<IExecutionContext>
    {
        #region Public Methods

        public virtual IExecutionContext Get()
        {
            return ExecutionContextLocator.ExecutionContext;
        }

        #endregion
    }
}
