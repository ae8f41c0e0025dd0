/*
 * Loads a component by name, creates a named type from it and hands it back as TInterface,
 * throwing InvalidOperationException at each failing step. The Uri overload checks the scheme,
 * then passes the host as the component name and the last path segment as the type name to the
 * string overload.
 */
using System;
using System.Reflection;

namespace PRIVITIA.Welfare.Common
{
    public static class Factory<TInterface> where TInterface : class
    {
        /// <summary>
        /// Create an instance of the type specified by assemblyName and typeName.
        /// This instance will be cast to TInterface if possible, otherwise an InvalidOperationException will be thrown.
        /// </summary>
        public static TInterface Create(string assemblyName, string typeName)
        {
            Assembly assembly = Assembly.Load(assemblyName);
            if (assembly == null)
            {
                throw new InvalidOperationException("Failed to load assembly : " + assemblyName);
            }
            // CreateInstance needs the full type name, namespace included, and a public
            // parameterless constructor; it returns null when no such type exists.
            object instance = assembly.CreateInstance(typeName);
            if (instance == null)
            {
                throw new InvalidOperationException("Failed to create type : " + typeName + " from " + assemblyName);
            }

            TInterface cast = instance as TInterface;
            if (cast == null)
            {
                // The caller never receives a rejected instance, so it is disposed here before the
                // throw.
                IDisposable disposable = instance as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                throw new InvalidOperationException("Type does not implement " + typeof(TInterface).ToString() + ": " + typeName + " in " + assemblyName);
            }
            return cast;
        }

        /// <summary>
        /// Create an instance of the type specified by typeUri.
        /// The type uri should be in the form type://{assembly}/{type-name} where {assembly} should be a valid assembly name, and {type-name} should be a valid type name.
        /// This instance will be cast to TInterface if possible, otherwise an InvalidOperationException will be thrown.
        /// </summary>
        public static TInterface Create(Uri typeUri)
        {
            if (typeUri.Scheme != "type")
            {
                throw new InvalidOperationException("Failed to create type, unknown uri schema: " + typeUri.ToString());
            }
            return Factory<TInterface>.Create(typeUri.Host, typeUri.Segments[typeUri.Segments.Length-1]);
        }
    }
}
