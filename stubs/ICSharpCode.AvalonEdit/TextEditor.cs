/*
 * Stands in for AvalonEdit's TextEditor: a WPF TextBox with the editor's members the Control Center uses
 * (Document, ScrollTo, SyntaxHighlighting). It keeps the highlighting definition but draws plain text.
 */
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
        }

        /// <summary>
        /// The editor's text as a document, for turning offsets into lines and columns.
        /// </summary>
        public TextDocument Document => new TextDocument(Text);

        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        /// <summary>
        /// Scrolls to the line (1-based); the column is kept in view by the caret.
        /// </summary>
        public void ScrollTo(int line, int column)
        {
            if (LineCount > 0)
            {
                ScrollToLine(System.Math.Min(System.Math.Max(line - 1, 0), LineCount - 1));
            }
        }
    }
}
