namespace PRIVITIA.Welfare.Titan.Misc.Container
{
    /// <summary>
    /// An id of a person as TSS maps it to a user: Type names the TSS key ("Ssn", "HsaId"),
    /// Id() is the id as given, Normalized() the form TSS looks it up by.
    /// </summary>
    public abstract class PersonId
    {
        private readonly string _id;

        protected PersonId(string id)
        {
            _id = (id ?? string.Empty).Trim();
        }

        public abstract string Type { get; }

        public string Id()
        {
            return _id;
        }

        public abstract string Normalized();

        public abstract bool IsValid();

        public override string ToString()
        {
            return _id;
        }
    }
}
