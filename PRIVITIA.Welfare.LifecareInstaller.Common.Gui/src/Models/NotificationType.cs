namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models
{
    public enum NotificationType
    {
        Positive,
        Information,
        Warning,
        Error,
        RestartRequired,

        // Success and Complete are the positive notification; Ongoing is an information.
        Success = Positive,
        Complete = Positive,
        Ongoing = Information
    }
}
