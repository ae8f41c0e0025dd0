/*
 * Carries one log entry as six read-only values set once in the constructor, with no null checks
 * or parsing. Time stays a string and Type stays a plain int.
 */
using System;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client.Entities
{
    internal class LogItem : ILogItem
    {
        public LogItem(string user, string role, string workstation, string time, string text, int type)
        {
            User = user;
            Role = role;
            Workstation = workstation;
            Time = time;
            Text = text;
            Type = type;
        }

        public string User { get; }

        public string Role { get; }

        public string Workstation { get; }

        public string Time { get; }

        public string Text { get; }

        public int Type { get; }
    }
}
