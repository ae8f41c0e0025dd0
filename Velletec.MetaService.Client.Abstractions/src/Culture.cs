/*
 * The culture a value is written or removed for, by its name (e.g. "nb-NO"). Writers take null
 * for the culture-neutral value.
 */
using System;

namespace Velletec.MetaService.Client.Abstractions
{
    public class Culture
    {
        public Culture(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
