/*
 * Raises a change notification for a property, then recursively for every public property whose
 * DependsOnPropertyAttribute names it, sharing one set of already-notified names across the
 * recursion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure
{
    public abstract class ObservableObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName, ISet<string> raised = null)
        {
            this.OnPropertyChanged(propertyName);

            if (raised == null)
            {
                raised = new HashSet<string>();
            }

            // The query is deferred, so the set is checked as each property is reached, and
            // properties notified deeper in the recursion are skipped. Example: if B depends on A
            // and C on B, raising A notifies A, B, then C.
            var determinedProps = this.GetType().GetProperties()
                .Where(p => !raised.Contains(p.Name));

            foreach (var prop in determinedProps)
            {
                // Only attributes declared directly on the property are read.
                var dependsOnAttrs = prop.GetCustomAttributes(inherit: false)
                    .OfType<DependsOnPropertyAttribute>();

                foreach (var dependsOnAttr in dependsOnAttrs)
                {
                    if (dependsOnAttr.PropertyNames != null
                        && dependsOnAttr.PropertyNames.Contains(propertyName))
                    {
                        raised.Add(prop.Name);
                        this.RaisePropertyChanged(prop.Name, raised);
                    }
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
