/*
 * Answers resource lookups from the translation file by keeping one parsed reader per culture name
 * and trying them in a fallback order. GetObject asks GetResourceReader for the requested culture,
 * then for the neutral culture, then for English, and takes an answer equal to the key as a miss.
 * Readers are built on first use under a lock on the shared cache and kept for the provider's
 * lifetime.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Resources;
using System.Threading;
using System.Web.Compilation;

namespace PRIVITIA.Welfare.Common.Web.Resources
{
  public class TranslationFileProvider : IResourceProvider
  {
    private string _translationFile;
    private Dictionary<string, TranslationFileReader> _dictionaries = new Dictionary<string, TranslationFileReader>();

    public TranslationFileProvider( string translationFile, string classKey )
    {
        _translationFile = translationFile;
    }

    public Dictionary<string, string> Languages
    {
        get { return GetResourceReader(CultureInfo.CurrentUICulture).Languages; }
    }

    public TranslationFileReader GetResourceReader( CultureInfo culture )
    {
        TranslationFileReader dictionary = null;
        try
        {
            // The lock makes check-and-add atomic. Without it, two requests for a new culture
            // could both reach Add, and the second would throw on the existing key.
            Monitor.Enter(_dictionaries);
            if (!_dictionaries.TryGetValue(culture.Name, out dictionary))
            {
                dictionary = new TranslationFileReader(_translationFile, culture);
                _dictionaries.Add(culture.Name, dictionary);
            }
        }
        finally
        {
            Monitor.Exit(_dictionaries);
        }
        return dictionary;
    }

    public object GetObject( string resourceKey, CultureInfo culture )
    {
        // An empty name is the invariant culture, which is replaced by the current UI culture just
        // like null.
        if (culture == null || culture.Name == string.Empty)
        {
            culture = CultureInfo.CurrentUICulture;
        }

        TranslationFileReader dictionary = GetResourceReader(culture);
        string result = resourceKey;

        if (dictionary != null)
        {
            result = dictionary[resourceKey];

            // Om ikke fant i den lokale dictionary -> prøv å finn opp en konvertering.

            if ( result == resourceKey )
            {
                // Example: a miss under sv-SE tries the sv reader, then en. A culture whose
                // two-letter name is nb, compared ignoring case, keeps its own reader for this
                // step.
                if( String.Compare(culture.TwoLetterISOLanguageName, "nb", true ) == 0 )
                {
                    dictionary = GetResourceReader(culture);
                }
                else
                {
                    dictionary = GetResourceReader(new CultureInfo(culture.TwoLetterISOLanguageName));
                }
                
                if (dictionary != null)
                {
                    result = dictionary[resourceKey];
                }

                // Hvis ikke funnet, prøv engelsk.
                if ( result == resourceKey )
                {
                    result = GetResourceReader(new System.Globalization.CultureInfo("en"))[resourceKey];
                    if (result == resourceKey)
                    {
                        result = resourceKey;
                    }
                }

            }
        }

        return result;
    }

    public IResourceReader ResourceReader
    {
        // Builds a new reader and parses the file again on each access, instead of using the
        // cache.
        get { return new TranslationFileReader(_translationFile, System.Globalization.CultureInfo.CurrentUICulture); }
    }
  }
}
