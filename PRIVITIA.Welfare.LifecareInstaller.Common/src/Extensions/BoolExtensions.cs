/*
 * Converts a bool to 1 or 0, and to that digit as text, so true gives "1".
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.Extensions
{
    public static class BoolExtensions
    {
        public static int ToInt(this bool source)
        {
            return source ? 1 : 0;
        }

        public static string ToIntString(this bool source)
        {
            return source.ToInt()
                          .ToString();
        }
    }
}
