/*
 * Turns an authentication type name into a provider object. Both public methods pass the name to
 * GetTypeInfo, which looks it up in the method list and returns the matched entry's type-info
 * string, plus the entry and its security type id as out values. The methods then pass that string
 * to TypeInstanciator to create an instance of the requested interface. Every failure (no match,
 * hidden entry, empty type info, null instance) is raised as a SystemException rather than
 * returned as null.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Reflection;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class AuthenticationProviderHelper
    {
        public static IAuthentication GetAuthenticationProvider(List<Method> methodList, string authType, out Method method,
            out string methodTypeId)
        {
            string tmpLoginProviderTypeInfo = GetTypeInfo(methodList, authType, out method, out methodTypeId);

            IAuthentication provider = TypeInstanciator<IAuthentication>.CreateInstance(tmpLoginProviderTypeInfo);
            // A null instance becomes an exception, so callers never get a null provider.
            if (provider == null)
            {
                throw new SystemException("Failed to create provider: " + tmpLoginProviderTypeInfo);
            }

            return provider;
        }

        /// <summary>
        /// Works like GetAuthenticationProvider but asks for IAuthenticationEx. Only the interface
        /// and the error text differ.
        /// </summary>
        public static IAuthenticationEx GetAuthenticationProviderEx(List<Method> methodList, string authType, out Method method,
            out string methodTypeId)
        {
            string tmpLoginProviderTypeInfo = GetTypeInfo(methodList, authType, out method, out methodTypeId);

            IAuthenticationEx provider = TypeInstanciator<IAuthenticationEx>.CreateInstance(tmpLoginProviderTypeInfo);
            if (provider == null)
            {
                throw new SystemException("Failed to create tss provider: " + tmpLoginProviderTypeInfo);
            }

            return provider;
        }

        private static string GetTypeInfo(List<Method> methodList, string authType, out Method method, out string methodTypeId)
        {
            method = null;
            string typeInfo = "";
            methodTypeId = "";

            // Keys match case-insensitively, so "LDAP" finds "ldap". The first match wins, and
            // later entries with the same key are never examined.
            foreach (Method m in methodList)
            {
                if (m.MethodKey.Equals(authType, StringComparison.OrdinalIgnoreCase))
                {
                    // A hidden match throws at once instead of going on to look for another entry
                    // with the same key.
                    if (!m.Visible)
                    {
                        throw new SystemException("Method is not Visible: " + authType);
                    }

                    typeInfo = m.AssemblyTypeInfo;
                    methodTypeId = m.MethodSecurityType;
                    method = m;

                    break;
                }
            }

            // Still null only when no key matched.
            if (method == null)
            {
                throw new SystemException("Method not found: " + authType);
            }

            // A matched entry whose AssemblyTypeInfo is null or empty is rejected here, after both
            // out values have already been assigned.
            if (string.IsNullOrEmpty(typeInfo))
            {
                throw new SystemException("No AssemblyTypeInfo for method: " + method.MethodKey);
            }

            return typeInfo;
        }
    }
}
