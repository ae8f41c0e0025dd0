/*
 * Builds a user handler from AdSettings; the second overload also takes the factory used to create
 * principal contexts.
 */
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Titan.AccountManagement;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public interface IUserHandlerFactory
    {
        IUserHandler CreateUserHandler(AdSettings adSettings);
        IUserHandler CreateUserHandler(AdSettings adSettings, IPrincipalContextFactory principalContextFactory);
    }
}
