using PRIVITIA.Welfare.LifecareInstaller.Common;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Infrastructure
{
    /// <summary>
    /// The page that opened a prompt gets the user's answer through these: a button's result, or a password.
    /// </summary>
    public interface IPromptCallbacks
    {
        void SetPromptResult(PromptResult result);
        void SetPromptResult(string result);
    }
}
