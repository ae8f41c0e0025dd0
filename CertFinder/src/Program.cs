/*
 * Prints how many certificates in the user's store pass CertificateHandler's smart-card filters.
 */
using System;

namespace CertFinder
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var ch = new CertificateHandler();
            Console.WriteLine(string.Format("Number of compatable smartcards found = {0}", ch.CountSmartCardInserted()));
        }
    }
}
