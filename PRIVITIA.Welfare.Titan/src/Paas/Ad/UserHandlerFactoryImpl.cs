/*
 * Builds IUserHandler instances by wrapping a new UserHandler in a UserHandlerImpl; the second
 * overload also passes a principal context factory through to UserHandler.
 */
using PRIVITIA.Welfare.Titan.AccountManagement;
using PRIVITIA.Welfare.Titan.Misc.Container;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
	public class UserHandlerFactoryImpl : IUserHandlerFactory
	{
		public IUserHandler CreateUserHandler(AdSettings adSettings)
		{
			return new UserHandlerImpl(new UserHandler(adSettings));
		}

		public IUserHandler CreateUserHandler(AdSettings adSettings, IPrincipalContextFactory principalContextFactory)
		{
			return new UserHandlerImpl(new UserHandler(adSettings, principalContextFactory));
		}
	}
}
