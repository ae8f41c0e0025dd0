namespace PRIVITIA.Welfare.LifecareInstaller.Common.Interfaces
{
    /// <summary>
    ///     Interface for building and retreiving an argument string
    /// </summary>
    public interface IArguments
    {
        /// <summary>
        ///     Returns a string of all options/values, starting with a space as first character.
        ///     e.g. " --Option=Value --Option2=Value2"
        /// </summary>
        string Line { get; }

        /// <summary>
        ///     Adds an option/value to the argument string.
        /// </summary>
        /// <param name="option">Option to add (If the option already exists, old option value is replaced with the new)</param>
        /// <param name="value">Value of the option</param>
        void Add(string option, string value);
    }
}
