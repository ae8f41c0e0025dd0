/*
 * Creates ITssHandler instances by wrapping a new TssHandler, built from the given address, system
 * credentials and domain, in a TssHandlerImpl.
 */
namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
   public class TssHandlerFactoryImpl : ITssHandlerFactory
   {
	  public ITssHandler CreateTssHandler(string tnsAddress, string tssSysUser, string tssSysPwd, string tssDomain)
	  {
		 return new TssHandlerImpl(new TssHandler(tnsAddress, tssSysUser, tssSysPwd, tssDomain));
	  }
   }
}
