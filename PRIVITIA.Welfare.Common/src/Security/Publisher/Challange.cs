/*
 * Returns whatever Crypto.GenerateKey yields for an argument of 20; Publisher uses the result as a
 * fresh artifact key.
 */
namespace PRIVITIA.Welfare.Common.Security.Publisher
{
    public class Challange
    {
        public string GenerateKey()
        {
            Crypto c = new Crypto();
            return c.GenerateKey(20);
        }
    }
}
