/*
 * Signals a query operator that isn't supported and puts the operator's name in the message.
 */
namespace WE.Api.Common.Exceptions
{
    public class OperatorNotSupportedException : QueryException
    {
        public OperatorNotSupportedException(string operatorName) : base($"Operator not supported: {operatorName}")
        {
        }
    }
}
