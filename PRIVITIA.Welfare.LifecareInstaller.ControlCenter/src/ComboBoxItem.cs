namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// An entry of a combo box: the text shown and the value it stands for.
    /// </summary>
    public class ComboBoxItem<T>
    {
        public ComboBoxItem(string displayName, T value)
        {
            DisplayName = displayName;
            Value = value;
        }

        public string DisplayName { get; }
        public T Value { get; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
