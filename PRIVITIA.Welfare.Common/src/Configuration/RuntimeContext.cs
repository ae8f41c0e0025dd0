/*
 * The network context an application serves in: Public (internet), Intranet, Private or Core. An
 * application names the contexts it serves in its appSettings value "RuntimeContext" (comma
 * separated, e.g. "Intranet,Core"); GetCurrent picks the first context of a priority list that
 * the application serves in, and the fallback when it names none of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.Configuration
{
    public class RuntimeContext
    {
        public const string AppSettingKey = "RuntimeContext";

        public static readonly RuntimeContext Public = new RuntimeContext("Public");
        public static readonly RuntimeContext Intranet = new RuntimeContext("Intranet");
        public static readonly RuntimeContext Private = new RuntimeContext("Private");
        public static readonly RuntimeContext Core = new RuntimeContext("Core");

        public RuntimeContext(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The first of the contexts that the application serves in, or the fallback
        /// </summary>
        public static RuntimeContext GetCurrent(IEnumerable<RuntimeContext> priority, RuntimeContext fallback)
        {
            string setting = System.Configuration.ConfigurationManager.AppSettings[AppSettingKey] ?? string.Empty;
            List<string> served = setting.Split(',').Select(s => s.Trim()).ToList();
            return priority.FirstOrDefault(context => served.Contains(context.Name, StringComparer.OrdinalIgnoreCase)) ?? fallback;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
