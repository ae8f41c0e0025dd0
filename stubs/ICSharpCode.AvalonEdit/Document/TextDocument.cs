/*
 * Stands in for AvalonEdit's TextDocument and TextLocation: the text, and the line and column (both 1-based)
 * of an offset in it.
 */
namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        public TextDocument(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; }

        public TextLocation GetLocation(int offset)
        {
            int line = 1, lineStart = 0;
            for (int i = 0; i < offset && i < Text.Length; i++)
            {
                if (Text[i] == '\n')
                {
                    line++;
                    lineStart = i + 1;
                }
            }
            return new TextLocation(line, offset - lineStart + 1);
        }
    }

    public struct TextLocation
    {
        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }
}
