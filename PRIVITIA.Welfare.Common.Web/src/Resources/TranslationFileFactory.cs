/*
 * Gives ASP.NET one lazily built resource provider per factory instance, returned for both global
 * and local resources. If TranslationFile is set before the first request, a
 * TranslationFileProvider reads that file; otherwise a MetaServiceTranslationProvider is used.
 */
using System.Web;
using System.Web.Compilation;
// ReSharper disable CheckNamespace
namespace PRIVITIA.Welfare.Common.Web.Resources
{
    public class TranslationFileFactory : ResourceProviderFactory
    {
        /// <summary>
        /// Static, so it is shared by all factory instances; changing it after an instance has
        /// built its provider does not affect that instance.
        /// </summary>
        private static string _translationFile = string.Empty;
        private IResourceProvider _provider = null;

        public TranslationFileFactory() : base() { }

        public static string TranslationFile {
            get { return _translationFile; }
            set { _translationFile = value; }
        }

        protected IResourceProvider GetResourceProvider()
        {
            try {
                // The lock on this instance stops concurrent callers from each building a
                // provider.
                System.Threading.Monitor.Enter(this);

                if (_provider == null) {
                    if (!string.IsNullOrEmpty(TranslationFile)) {
                        _provider = new TranslationFileProvider(TranslationFile, string.Empty);
                    } else
                    {
                        _provider = new MetaServiceTranslationProvider();
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(this);
            }
            return _provider;
        }

        /// <summary>
        /// classKey is ignored, so every class key gets the same provider.
        /// </summary>
        public override IResourceProvider CreateGlobalResourceProvider(string classKey)
        {
            return GetResourceProvider();
        }

        public override IResourceProvider CreateLocalResourceProvider(string virtualPath)
        {
            return GetResourceProvider();
        }

    }
}
