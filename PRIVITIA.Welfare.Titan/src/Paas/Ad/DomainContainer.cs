/*
 * Walks comma-separated distinguished-name strings: GetParentOu drops the first OU component, and
 * GetRootOu strips leading components until the first DC= part.
 */
using System;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
   public class DomainContainer
   {
	  private static readonly char[] SplitChars = { ',' };

	  public static string GetParentOu(string domainContainer)
	  {
		 // Splitting into at most two pieces keeps the rest intact, e.g. "OU=A,OU=B,DC=x" gives
		 // "OU=A" and "OU=B,DC=x".
		 var splitParts = domainContainer.Split(SplitChars, 2); // "OU=X,OU=Y,.." or "DC=.+" or "CN=.+"
		 if (!domainContainer.StartsWith("OU=", StringComparison.InvariantCultureIgnoreCase))
		 {
			throw new Exception("Domain container string already at top level");
		 }
		 if (splitParts.Length != 2)
		 {
			throw new Exception("Cannot separate domain container string into parts");
		 }
		 return splitParts[1].Trim(); // Ok to return "DC=.+" or "CN=.+"
	  }

	  public static string GetRootOu(string domainContainer)
	  {
		 string[] splitParts;
		 // Each pass drops the first component, so "CN=u,OU=A,DC=x,DC=y" loops twice and returns
		 // "DC=x,DC=y"; a string with no DC= part throws once only one component is left.
		 while (!(splitParts = domainContainer.Trim().Split(SplitChars, 2))[0].StartsWith("DC=", StringComparison.InvariantCultureIgnoreCase))
		 {
			if (splitParts.Length < 2)
			{
			   throw new Exception("Malfomatted domainContainer string");
			}
			domainContainer = splitParts[1];
		 }
		 if (!domainContainer.Trim().StartsWith("DC=", StringComparison.InvariantCultureIgnoreCase))
		 {
			throw new Exception("Malfomatted domainContainer string");
		 }
		 return domainContainer.Trim();
	  }
   }
}
