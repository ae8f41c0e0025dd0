// Stand-in for the identity provider: starts IdentityProviderServer; stops on Enter.
//   IdentityProvider.exe [--port 8009] [--mak idp] [--hmac-key <Base64>] [--user name:password[:role1,role2]]...
using System;

namespace IdentityProvider
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = 8009;
            var mak = "idp";
            string hmacKey = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--mak")
                    mak = args[i + 1];
                else if (args[i] == "--hmac-key")
                    hmacKey = args[i + 1];
            }
            var store = new IdentityStore(mak);
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--user")
                {
                    var parts = args[i + 1].Split(':');
                    store.AddUser(parts[0], parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2].Split(',') : new string[0]);
                }
            }
            using (var server = new IdentityProviderServer(port, store, hmacKey))
            {
                Console.WriteLine("IdentityProvider stand-in (mak " + mak + ") listening on " + server.Url + " - press Enter to stop");
                Console.ReadLine();
            }
        }
    }
}
