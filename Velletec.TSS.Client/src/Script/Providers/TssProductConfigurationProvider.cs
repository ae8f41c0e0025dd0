/*
 * Fetches a product's web credentials from the security service in two hops. The product's entry
 * in a fixed configuration object names a second configuration object, whose CSS section holds
 * user, password and role. The password is decrypted once more before all three are checked and
 * returned with the product name.
 */
using System;
using System.Threading.Tasks;
using Velletec.TSS.Client.Abstractions;
using Velletec.Security.Cryptography;

namespace Velletec.TSS.Client.Script.Providers
{
    public class TssProductConfigurationProvider : ITssProductConfigurationProvider
    {
        private readonly ISecurityManager _securityManager;

        public TssProductConfigurationProvider(ISecurityManager securityManager)
        {
            _securityManager = securityManager ?? throw new ArgumentNullException(nameof(securityManager));
        }

        public async Task<TssProductConfiguration> GetTssProductConfigurationAsync(string domainId, string product)
        {
            var securityService = await _securityManager.GetSecurityServiceAsync(domainId);
            // Connects as a fixed local user with an empty password before any object is opened.
            await securityService.ConnectAsync("LocalUser", string.Empty);

            var tssConfigObject = await securityService.OpenObjectAsync("TSB.Databas", SecurityObjectType.TSS_CONFIG, OpenAttribute.TSS_O_READ);
            var tssProductValue = await tssConfigObject.ReadAsync("Products", product, string.Empty, ReadAttribute.TSS_O_DECRYPT | ReadAttribute.TSS_O_INHERIT);

            // The entry is split on '#', and the fourth part is the id of the product's database
            // object: for a#b#c#DB1 the next open targets DB1. Fewer than four parts throws.
            var productValues = tssProductValue.Split('#');
            if (productValues.Length < 4)
                throw new InvalidOperationException("No credentials was found for product '" + product + "'.");

            var productDatabaseId = productValues[3];
            var productDatabase = await securityService.OpenObjectAsync(productDatabaseId, SecurityObjectType.TSS_CONFIG, OpenAttribute.TSS_O_READ);

            var user = await productDatabase.ReadAsync("CSS", "UserWeb", string.Empty, ReadAttribute.TSS_O_DECRYPT);
            var password = await productDatabase.ReadAsync("CSS", "PasswordWeb", string.Empty, ReadAttribute.TSS_O_DECRYPT);
            var role = await productDatabase.ReadAsync("CSS", "RoleWeb", string.Empty, ReadAttribute.TSS_O_DECRYPT);

            // The checks run after this extra decryption, so a password that decrypts to empty is
            // rejected. User is checked first, then role, then password.
            password = password.TitanDecrypt();

            if (string.IsNullOrEmpty(user))
                throw new ArgumentException("The user cannot be null or empty.", nameof(user));

            if (string.IsNullOrEmpty(role))
                throw new ArgumentException("The role cannot be null or empty.", nameof(role));

            if (string.IsNullOrEmpty(password))
                throw new ArgumentException("The password cannot be null or empty.", nameof(password));

            return new TssProductConfiguration
            {
                Product = product,
                Password = password,
                Role = role,
                User = user
            };
        }
    }
}
