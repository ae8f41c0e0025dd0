/*
 * Base for observable objects with per-property validation: a property is valid when the indexer
 * returns null, and the object-level error is always null.
 */
using System.ComponentModel;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure
{
    public abstract class ObservableErrorObject : ObservableObject, IDataErrorInfo
    {
        public abstract string this[string columnName] { get; }

        string IDataErrorInfo.Error => null;

        protected IDataErrorInfo ErrorInfo => this;

        protected bool IsValidProperty(string propertyName)
        {
            return ErrorInfo[propertyName] == null;
        }
    }
}
