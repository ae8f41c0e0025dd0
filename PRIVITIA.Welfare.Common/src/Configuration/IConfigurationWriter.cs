/*
 * Writes configuration values by key, with a State each and with or without a culture; ChangeSet
 * exposes the values as a StateList, and Flush takes no arguments.
 */
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.Common.Configuration
{
    public interface IConfigurationWriter
    {
        StateList<ConfigurationValue> ChangeSet { get; }

        void AddValue(State state, string key, string value);
        void AddValue(string culture, State state, string key, string value);
        void RemoveValue(string culture, string key);

        void Flush();
    }
}
