/*
 * One notification shown on a page: its type and message (which may change while it is shown), and an
 * optional button whose action gets the notification and returns whether the notification should close.
 * Status is a short progress text shown beside the message (e.g. "3/10"), or null.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models
{
    public class NotificationItem : ObservableObject
    {
        private string _message;
        private string _status;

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

        public string Status
        {
            get => _status;
            set
            {
                if (_status == value) return;
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }
    }
}
