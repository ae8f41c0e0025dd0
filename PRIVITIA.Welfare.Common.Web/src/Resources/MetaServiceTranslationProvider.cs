using System;
using System.Globalization;
using System.Resources;
using PRIVITIA.Welfare.Common.Configuration;
using System.Web.Compilation;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web.Resources
{
    /// <summary>
    /// ASP.NET resource provider that translates resource keys through the domain configuration of
    /// the current user's execution context and shows the key itself when no translation exists.
    /// The reader class rejects every member, so only lookups by key are supported.
    /// </summary>
    public class MetaServiceTranslationProvider : IResourceProvider
    {
        #region IResourceProvider Members

        public object GetObject(string resourceKey, CultureInfo culture)
        {
            // An empty or null key gives an empty string.
            if (string.IsNullOrEmpty(resourceKey))
            {
                return string.Empty;
            }

            var value = resourceKey;

            // Needs HttpContext.Current; without a stored execution context no lookup happens and
            // the key is returned.
            var context = HttpContext.Current.Items["PRIVITIA.Welfare.UserContext"] as ExecutionContext;
            if (context != null)
            {
                ConfigurationReader reader = null;

                // A null culture uses the domain reader without a culture.
                if (culture == null)
                {
                    reader = ConfigurationManager.GetReader(context.DomainId);
                }
                else
                {
                    reader = ConfigurationManager.GetReader(context.DomainId, culture);
                }

                // The success flag is ignored; a failed lookup may leave value null or empty,
                // which the check below replaces.
                reader.TryGetString(resourceKey, out value);
            }

            // For example, an untranslated key "Menu.Title" is returned as "Menu.Title".
            if (string.IsNullOrEmpty(value))
            {
                value = resourceKey;
            }

            return value;
        }

        /// <summary>
        /// Enumerating all resources is not supported; callers must use GetObject.
        /// </summary>
        public IResourceReader ResourceReader
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }

    /// <summary>
    /// Every member throws NotSupportedException, including Close and Dispose, so disposing an
    /// instance also throws.
    /// </summary>
    public class MetaServiceTranslationReader : IResourceReader
    {
        #region IResourceReader Members

        public void Close()
        {
            throw new NotSupportedException();
        }

        public System.Collections.IDictionaryEnumerator GetEnumerator()
        {
            throw new NotSupportedException();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
