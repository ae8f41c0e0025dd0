/*
 * Provides a string extension that escapes text for a SQL string literal by doubling every single
 * quote.
 */
namespace Velletec.TSS.Client
{
    /// <summary>
    /// A set of string extension methods.
    /// </summary>
    public static class StringUtil
    {
        public static string ToSqlInsertable(this string str)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            // For example, it's becomes it''s. A null receiver throws here.
            foreach (char c in str.ToCharArray())
            {
                builder.Append(c);
                if (c == '\'')
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }
    }
    
}
