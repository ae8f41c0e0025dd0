/*
 * A configured machine: its numeric id, its name and the roles it plays.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common
{
    public class EnvironmentHost
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public List<string> Roles { get; set; }

        public EnvironmentHost()
        {
            Roles = new List<string>();
        }
    }
}
