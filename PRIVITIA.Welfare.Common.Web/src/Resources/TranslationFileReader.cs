/*
 * Parses a spreadsheet XML export into a keyword-to-text table for one culture, reading the whole
 * file once in the constructor. Row 0 names a language for each column, and the first cell of
 * every row holds the keyword. For later rows, only the cell in the column matching the culture is
 * kept. The indexer returns the keyword itself when no text was found, and callers use that as the
 * not-found signal.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System.Resources;
using System.Web.UI;
using System.Xml;

namespace PRIVITIA.Welfare.Common.Web.Resources
{
  public class TranslationFileReader : IResourceReader
  {
    /// <summary>
    /// Contains a hashtable of values of resources.
    /// </summary>
    Hashtable _keywords;
    /// <summary>
    /// Filled from the header row, mapping each language code to the text after its slash or dash,
    /// or to an empty string when there is none. A repeated code in the header makes Add throw.
    /// </summary>
    private Dictionary<string, string> _languages = new Dictionary<string, string>();

    public TranslationFileReader( string translationFile, CultureInfo culture )
    {
        // Kanskje en fil som ikke finnes?
        if (translationFile.Length == 0)
        {
            // An empty path gives an empty table, so every lookup returns its key. A null path
            // throws on Length.
            _keywords = new Hashtable();
            return;
        }

        _keywords = LoadTranslationFile(translationFile, culture);
    }

    public string this[string keyword]
    {
        get
        {
            // Hashtable yields null for a missing key rather than throwing, which lets the indexer
            // fall back to the keyword.
            string result = (string)_keywords[keyword];

            if (result == null)
            {
                return keyword;
            }
            else
            {
                return result;
            }
        }
    }

    public Dictionary<string,string> Languages { get { return _languages; } }

    public int Count
    {
        get { return _keywords.Count; }
    }

    public void Close()
    {
      // Ikke i bruk.
    }

    public System.Collections.IDictionaryEnumerator GetEnumerator()
    {
      return _keywords.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public void Dispose()
    {
      // Ikke i bruk.
    }

    protected Hashtable LoadTranslationFile( string translationFile, CultureInfo culture )
    {
        // Stien vil nok være feil når den kommer fra denne delen av applikasjonen, pga ASP.NET.
        Hashtable result = new Hashtable();

        // The counters start at -1 so that the first increment gives index 0. If no header column
        // matches, languageCellCount stays -1 and no text is kept at all.
        int rowCount = -1;
        int cellCount = -1;
        int languageCellCount = -1;
        string keyword = string.Empty;
        bool inValidHeader = false;

        using (XmlTextReader reader = new XmlTextReader( translationFile ))
        {
            // With no resolver, external entities and DTDs referenced by the file are not fetched.
            reader.XmlResolver = null;
            reader.WhitespaceHandling = WhitespaceHandling.Significant;

            while (reader.Read())
            {

                /*
                Oppbygningen er som følger:
                    <Worksheet>
                        <Table>
                            <Row>
                                <Cell>
                                    <Data>
                Row 0 er verdiene for hvilken språk hver kolonne er.
                */

                switch (reader.Depth)
                {
                    case 3: // På <Row> nivå.
                        if (reader.LocalName == "Row" )
                        {
                            inValidHeader = reader.IsStartElement();
                            if (reader.IsStartElement())
                            {
                                rowCount++;
                                cellCount = -1;
                                keyword = string.Empty;
                            }
                        }
                        break;

                    case 4: // Cell blokk
                        // The keyword cell is not counted, because keyword is still empty when its
                        // Cell opens, so index 0 is the first language column. If a row's first
                        // Data is empty, no text sets the keyword, and the next cell's text
                        // becomes the keyword, shifting the row.
                        if ( reader.LocalName == "Cell" && reader.IsStartElement() && keyword.Length > 0 )
                        {
                            if (reader.IsStartElement())
                            {
                                cellCount++;
                            }
                        }
                        break;

                    case 5: // Data blokk
                        if (reader.LocalName == "Data" && reader.IsStartElement())
                        {

                          if ( inValidHeader )
                          {
                              if (rowCount > 0 && keyword.Length > 0 &&  cellCount == languageCellCount)
                              {
                                  // Reading the subtree leaves the outer reader at the end of this
                                  // Data element, so its text never reaches case 6. ReadInnerXml
                                  // keeps any markup inside Data. A keyword that appears twice
                                  // keeps the text of its last row.
                                  XmlReader nestedReader = reader.ReadSubtree();
                                  if (nestedReader.Read())
                                  {
                                      result[keyword] = nestedReader.ReadInnerXml();
                                  }
                                  nestedReader.Close();
                              }

                          }
                        }
                        break;

                    case 6:

                      if ( inValidHeader )
                      {
                          // The first text in a row is its keyword, and in row 0 it is the heading
                          // of the keyword column. Other text in later rows is ignored.
                          if (keyword.Length == 0)
                          {
                              keyword = reader.Value.Trim();
                          }
                          else if ( rowCount == 0 )
                          {
                              // Sett opp lista over mulige språk som støttes.
                              string language = reader.Value;
                              string culturedLanguage = string.Empty;

                              // Example: "en/English" gives en and English. "zh-Hans" is longer
                              // than five characters and gives zh and Hans. "nb-NO" is exactly
                              // five and stays whole.
                              int slash = language.IndexOf('/');
                              if (slash > 0)
                              {
                                  culturedLanguage = language.Substring(slash + 1);
                                  language = language.Substring(0, slash);
                              }

                              if (language.Length > 5)
                              {
                                  int dash = language.IndexOf('-');
                                  if (dash > 0)
                                  {
                                      culturedLanguage = language.Substring(dash + 1);
                                      language = language.Substring(0, dash);
                                  }
                              }

                              _languages.Add( language, culturedLanguage );

                              // Er dette riktig kolonne?
                              if ( MatchLanguage( language, culture ) )
                              {
                                  languageCellCount = cellCount;
                              }
                          }
                      }


                        break;
                }
            }
        }

        return result;
    }


    private bool MatchLanguage( string currLanguage, CultureInfo culture )
    {
        // Both comparisons are exact and case-sensitive: a column headed nb-NO matches only
        // culture nb-NO, while a column headed nb matches both nb and nb-NO.
        if (culture.IetfLanguageTag == currLanguage)
        {
            return true;
        }

        if (culture.TwoLetterISOLanguageName == currLanguage)
        {
          return true;
        }

        return false;
    }
  }
}
