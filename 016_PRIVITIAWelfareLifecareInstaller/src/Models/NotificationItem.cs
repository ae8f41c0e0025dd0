/*
 * One notification shown on a page: its type and message (which may change while it is shown), and an
 * optional button whose action gets the notification and returns whether the notification should close.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models
{
    public class NotificationItem : ObservableObject
    {
        private string _message;

        public NotificationItem(NotificationType type, string message, string buttonText = null, Func<NotificationItem, bool> buttonAction = null)
        {
            Id = Guid.NewGuid();
            Type = type;
            _message = message;
            ButtonText = buttonText;
            ButtonAction = buttonAction;
        }

        public Guid Id { get; }
        public NotificationType Type { get; }
        public string ButtonText { get; }
        public Func<NotificationItem, bool> ButtonAction { get; }

        public string Message
        {
            get => _message;
            set
            {
                if (_message == value) return;
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }
    }
}
