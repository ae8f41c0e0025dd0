namespace Velletec.TSS.Client
{
    /// <summary>
    /// A set of string extension methods.
    /// </summary>
    public static class StringUtil
    {
        public static string ToSqlInsertable(this string str)
        {
            System.Text.StringBuilder b = new System.Text.StringBuilder();

            foreach (char c in str.ToCharArray())
            {
                b.Append(c);
                if (c == '\'')
                {
                    b.Append(c);
                }
            }

            return b.ToString();
        }
    }
    
}
