/*
 * Authentication providers: check a user's credentials and give the user's properties.
 * IAuthentication answers with a bool; IAuthenticationEx with an AuthenticationResult that says
 * why it failed, and can change the password.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System.Collections.Generic;

    public interface IAuthentication
    {
        bool Authenticate(Dictionary<string, string> userCredentials, out Dictionary<string, string> userProperties);
    }

    public interface IAuthenticationEx
    {
        AuthenticationResult Authenticate(Dictionary<string, string> userCredentials, out Dictionary<string, string> userProperties);

        AuthenticationResult ChangePassword(string newPassword, Dictionary<string, string> userProperties);
    }

    /// <summary>
    /// The outcome of an authentication or password change
    /// </summary>
    public enum AuthenticationResult
    {
        /// <summary>Failed for a reason not told.</summary>
        Error = 0,
        Success,
        InvalidCredentials,
        /// <summary>The authority reported an error.</summary>
        UnexpectedError,
        /// <summary>The authority answered with a fault.</summary>
        FaultException,
        /// <summary>The authority did not answer in time.</summary>
        Timeout
    }
}
