using System;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// An error met during an installation, listed on the progress and summary pages.
    /// </summary>
    public class ErrorItem
    {
        public ErrorItem(string title, string message)
        {
            Time = DateTime.Now;
            Title = title;
            Message = message;
        }

        public DateTime Time { get; }
        public string Title { get; }
        public string Message { get; }
    }
}
