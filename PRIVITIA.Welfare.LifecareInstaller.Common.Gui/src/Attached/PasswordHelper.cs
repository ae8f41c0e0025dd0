/*
 * PasswordBox.Password is no dependency property, so a view cannot bind it to a view model's Password.
 * Set PasswordHelper.Password on a PasswordBox with a binding: what the user types goes to the
 * binding, and a value set by the view model is shown in the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Attached
{
    public static class PasswordHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordHelper),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        private static readonly DependencyProperty IsUpdatingProperty = DependencyProperty.RegisterAttached(
            "IsUpdating", typeof(bool), typeof(PasswordHelper));

        public static string GetPassword(DependencyObject element)
        {
            return (string)element.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject element, string value)
        {
            element.SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (!(element is PasswordBox passwordBox))
            {
                return;
            }

            passwordBox.PasswordChanged -= PasswordBoxPasswordChanged;
            if (!(bool)passwordBox.GetValue(IsUpdatingProperty))
            {
                passwordBox.Password = (string)e.NewValue ?? string.Empty;
            }
            passwordBox.PasswordChanged += PasswordBoxPasswordChanged;
        }

        private static void PasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            passwordBox.SetValue(IsUpdatingProperty, true);
            SetPassword(passwordBox, passwordBox.Password);
            passwordBox.SetValue(IsUpdatingProperty, false);
        }
    }
}
