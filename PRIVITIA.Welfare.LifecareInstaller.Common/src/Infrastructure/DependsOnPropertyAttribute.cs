/*
 * Attribute placed once on a property to record the names of other properties it depends on; the
 * names are kept and exposed exactly as passed.
 */
using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DependsOnPropertyAttribute : Attribute
    {
        private readonly string[] _propertyNames;

        public DependsOnPropertyAttribute(params string[] propertyNames)
        {
            _propertyNames = propertyNames;
        }

        public string[] PropertyNames
        {
            get { return _propertyNames; }
        }
    }
}
