/*
 * Bundles a certificate store and a clock into one object; constructors chain so any omitted
 * argument falls back to a new CertStore and DateTimeImpl.
 */
namespace PRIVITIA.Welfare.Common.SAML
{
    public class SamlContext
    {
        /// <summary>
        /// Private setters fix both values once construction ends.
        /// </summary>
        public ICertStore Store { get; private set; }
        public PRIVITIA.Welfare.Common.OS.IDateTime DateTime { get; private set; }

        /// <summary>
        /// Default constructor for the context.
        /// </summary>
        public SamlContext() : this( new CertStore() )
        {
        }

        public SamlContext(ICertStore store) : this(store, new PRIVITIA.Welfare.Common.OS.DateTimeImpl())
        {
        }

        /// <summary>
        /// Arguments are stored without null checks.
        /// </summary>
        public SamlContext(ICertStore store, PRIVITIA.Welfare.Common.OS.IDateTime dateTime)
        {
            Store = store;
            DateTime = dateTime;
        }
    }
}
