/*
 * Maps the contract State enum onto the client library's Visibility enum case by case, matching
 * names rather than underlying numbers.
 */
using System;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;
using Velletec.MetaService.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Configuration
{
    internal static class LegacyVisibilityMapper
    {
        public static Visibility Convert( State state )
        {
            switch( state )
            {
                case State.Default: return Visibility.Default;
                case State.User: return Visibility.User;
                case State.Local: return Visibility.Local;
                default:
                    // Any other State value, including integers cast to State, throws here rather
                    // than falling back to Default.
                    throw new ArgumentOutOfRangeException( nameof( state ), state, null );
            }
        }
    }
}
