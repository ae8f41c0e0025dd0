/*
 * Turns installation log text into a WPF Span of coloured runs for a log window. Convert accepts
 * either one string, which becomes a single styled line, or a ConcurrentObservableCollection of
 * strings. For a collection it shows the first LogRowsCount entries, cuts each to its first line
 * with GetSingleLine, and separates the rows with newline runs. ConvertItem splits each line at
 * its first colon into a severity word and a message. GetForegroundColor and GetFontStyle turn the
 * severity word into a theme colour, looked up through the injected ResourceHandler, and into a
 * font style.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mime;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Converters
{
    /// <summary>
    /// Converts a log item (one or multiple lines of a single log item) into stylised and formatted text for display in a log window.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Inline))]
    public class LogToFormattedLogConverter : IValueConverter
    {
        /// <summary>
        /// Number of row slots a collection is rendered into; the loop writes LogRowsCount - 1
        /// separators even when the collection holds fewer items, so missing rows come out as empty
        /// lines.
        /// </summary>
        private const int LogRowsCount = 5;

        /// <summary>
        /// Source of every colour, looked up by resource key on each conversion; the parameterless
        /// constructor passes a ResourceHandler built with null.
        /// </summary>
        private readonly ResourceHandler _resourceHandler;

        /// <summary>
        /// Default constructor required for XAML compilation.
        /// </summary>
        public LogToFormattedLogConverter() : this(new ResourceHandler(null)) { }

        /// <summary>
        /// Constructor with the <see cref="ResourceHandler"/> for injecting a themed <see cref="ResourceDictionary"/> for testing.
        /// </summary>
        public LogToFormattedLogConverter(ResourceHandler resourceHandler)
        {
            // No null check here; the handler is first used when GetForegroundColor looks up a
            // colour.
            _resourceHandler = resourceHandler;
        }

        /// <summary>
        /// Converts a log item to a <see cref="Span"/> of formatted text.
        /// </summary>
        /// <param name="value">The raw text of a single log item or <see cref="ConcurrentObservableCollection{T}"/> where T is a string containing the log items to convert.</param>
        /// <param name="targetType">Show binding expects this value to be <see cref="Span"/>.</param>
        /// <param name="parameter">The converter parameter - not used in this example.</param>
        /// <param name="culture">The binding culture.</param>
        /// <returns>An object which can be used to set a binding.</returns>
        /// <remarks>
        /// To simplify the requirements of the converter, it will at least convert a single string e.g. <see cref="ProductInstaller.LogEntryAdded"/></remarks>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A lone string is not cut by GetSingleLine, so any line breaks after the first colon
            // stay inside the message run.
            if (value is string s)
            {
                var singleSpan = new Span();
                ConvertItem(s, singleSpan);
                return singleSpan;
            }

            // This is not strictly the correct way to handle the culture.
            // A future improvement would be to use the targetType and determine which parts of the Details should be formatted to the culture.
            if (value is ConcurrentObservableCollection<string> items)
            {
                // Collection path: all rows are appended to this one span, so the caller receives
                // a single Inline for the whole block.
                var span = new Span();

                // This is very simplistic and isn't the rich-text formatting that most IDEs
                // offer when logging exceptions.  This was a conscious choice to minimise the
                // log data being produced and keep it readable.  Stack traces can be long and hard
                // to read in amongst a log of installation data and can run to 1000's of characters.
                for (var i = 0; i < LogRowsCount; i++)
                {
                    // Indexes past the end of a short collection add no text, but the separator
                    // below is still written, so three items give three text rows and two blank
                    // rows.
                    if (i < items.Count)
                    {
                        // Multi-line entries such as exception text are cut to their first line;
                        // for example "Error: Failed\r\n at X" becomes "Error: Failed...".
                        var singleLine = GetSingleLine(items[i]);
                        ConvertItem(singleLine, span);
                    }

                    // No separator follows the last slot, so five slots give exactly four newline
                    // runs.
                    if (i < LogRowsCount -1)
                        span.Inlines.Add(new Run(Environment.NewLine));
                }

                return span;
            }

            // Any other input, null included, gives an empty Span instead of null, so the binding
            // target always receives an Inline.
            return new Span();
        }

        /// <summary>
        /// Not implemented as this will not be used in a two-way binding.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        /// <summary>
        /// Appends two runs for one log line to the given span: a semi-bold "Type: " prefix and the
        /// message, both in the same colour and style. Blank or whitespace-only items add nothing.
        /// </summary>
        private void ConvertItem(string item, Span span)
        {
            if (string.IsNullOrWhiteSpace(item))
                return;

            // A count of 2 splits only at the first colon, so colons inside the message survive;
            // "Warning: Path C:\x" gives "Warning" and " Path C:\x".
            var parts = item.Split(separator: new[] { ':' }, count: 2);
            // A line without a colon puts all of its text here and leaves the message empty, so it
            // is drawn as "text: " in the default colour.
            var valueType = parts.FirstOrDefault() ?? string.Empty;
            // Only the space after the colon is trimmed; the prefix run below adds its own ": "
            // separator back.
            var message = parts.Length == 2 ? parts[1].TrimStart() : string.Empty;

            // One brush is shared by both runs so the prefix and the message always match in
            // colour.
            var brush = new SolidColorBrush(GetForegroundColor(valueType));
            var fontStyle = GetFontStyle(valueType);

            span.Inlines.Add(new Run($"{valueType}: ") { Foreground = brush, FontWeight = FontWeights.SemiBold, FontStyle = fontStyle });
            span.Inlines.Add(new Run(message) { Foreground = brush, FontStyle = fontStyle });
        }

        /// <summary>
        /// Start and Stop lines are italic; every other severity, including unknown ones, is
        /// normal.
        /// </summary>
        private static FontStyle GetFontStyle(string valueType)
        {
            if (valueType.Equals("Start", StringComparison.InvariantCultureIgnoreCase) ||
                valueType.Equals("Stop", StringComparison.InvariantCultureIgnoreCase))
            {
                return FontStyles.Italic;
            }

            return FontStyles.Normal;
        }

        /// <summary>
        /// Matches the severity word case-insensitively but exactly, so a word with surrounding
        /// spaces or any unknown word falls through to LogDefaultColor, the same key used for
        /// Information.
        /// </summary>
        private Color GetForegroundColor(string valueType)
        {
            if (valueType.Equals("Start", StringComparison.InvariantCultureIgnoreCase) ||
                valueType.Equals("Stop", StringComparison.InvariantCultureIgnoreCase))
            {
                return _resourceHandler.GetColor("LogStartStopColor");
            }

            if (valueType.Equals("Verbose", StringComparison.InvariantCultureIgnoreCase))
            {
                return _resourceHandler.GetColor("LogVerboseColor");
            }

            if (valueType.Equals("Information", StringComparison.InvariantCultureIgnoreCase))
            {
                return _resourceHandler.GetColor("LogDefaultColor");
            }

            if (valueType.Equals("Warning", StringComparison.InvariantCultureIgnoreCase))
            {
                return _resourceHandler.GetColor("LogWarningColor");
            }

            if (valueType.Equals("Error", StringComparison.InvariantCultureIgnoreCase))
            {
                return _resourceHandler.GetColor("LogErrorColor");
            }

            if (valueType.Equals("Critical", StringComparison.InvariantCultureIgnoreCase))
            {
                return _resourceHandler.GetColor("LogCriticalColor");
            }

            return _resourceHandler.GetColor("LogDefaultColor");
        }

        /// <summary>
        /// Keeps the text before the first Environment.NewLine, trims trailing whitespace and ends
        /// it with an ellipsis: "Done." becomes "Done...", "Wait..." is left as it is, and "Fail"
        /// becomes "Fail...".
        /// </summary>
        private static string GetSingleLine(string value)
        {
            if (value.Contains(Environment.NewLine))
            {
                var newLineIndex = value.IndexOf(Environment.NewLine);
                value = value.Substring(0, newLineIndex).TrimEnd();
                if (value.EndsWith("."))
                {
                    if (!value.EndsWith("..."))
                        value += "..";
                }
                else
                {
                    value += "...";
                }
                return value;
            }

            // Text without Environment.NewLine is returned unchanged and gets no ellipsis.
            return value;
        }
    }
}
