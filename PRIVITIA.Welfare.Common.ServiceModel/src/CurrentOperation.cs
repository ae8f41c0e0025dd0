/*
 * The execution context of the WCF operation being served, kept as an extension of its
 * OperationContext by the dispatch inspectors; ExecutionContextLocator finds it again, also
 * outside WCF, where the context set last on the current flow is returned.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class CurrentOperation : IExtension<OperationContext>
    {
        private readonly ExecutionContext _executionContext;

        public CurrentOperation(ExecutionContext executionContext)
        {
            _executionContext = executionContext;
        }

        public static bool HasExecutionContext
        {
            get { return ExecutionContext != null; }
        }

        public static ExecutionContext ExecutionContext
        {
            get
            {
                var operation = OperationContext.Current == null ? null : OperationContext.Current.Extensions.Find<CurrentOperation>();
                return operation == null ? null : operation._executionContext;
            }
        }

        public void Attach(OperationContext owner)
        {
        }

        public void Detach(OperationContext owner)
        {
        }
    }

    public static class ExecutionContextLocator
    {
        private static readonly System.Threading.AsyncLocal<ExecutionContext> Current = new System.Threading.AsyncLocal<ExecutionContext>();

        public static ExecutionContext ExecutionContext
        {
            get { return CurrentOperation.ExecutionContext ?? Current.Value; }
            set { Current.Value = value; }
        }

        public static bool TryGetExecutionContext(out ExecutionContext context)
        {
            context = ExecutionContext;
            return context != null;
        }
    }
}
