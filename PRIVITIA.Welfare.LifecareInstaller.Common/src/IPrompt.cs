/*
 * Defines the button sets and answers for a prompt callback that takes a title, message and button
 * set and returns the chosen answer; Unknown means no answer yet.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common
{
    // Button options
    public enum PromptButtons
    {
        Ok = 0,
        OkCancel = 1,
        AbortRetryIgnore = 2,
        RetryCancel = 3
    }

    // Result constants
    public enum PromptResult
    {
        Abort,
        Cancel,
        Ignore,
        Ok,
        No,
        None,
        Retry,
        Yes,
        // no answer given yet
        Unknown
    }

    public delegate PromptResult PromptDelegate(string title, string message, PromptButtons promptButtons);
}
