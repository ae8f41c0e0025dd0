/*
 * Exposes a fixed list of scripts for enumeration in list order. A null list becomes an empty one,
 * and a given list is kept by reference, not copied.
 */
using System.Collections;
using System.Collections.Generic;

namespace Velletec.TSS.Client.Script.Providers
{
    public class TssScriptProvider : ITssScriptProvider, IEnumerable<TssScript>
    {
        private readonly IReadOnlyList<TssScript> _tssScripts;

        public TssScriptProvider(IReadOnlyList<TssScript> tssScripts)
        {
            _tssScripts = tssScripts ?? new List<TssScript>();
        }

        public IEnumerator<TssScript> GetEnumerator()
        {
            return _tssScripts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
