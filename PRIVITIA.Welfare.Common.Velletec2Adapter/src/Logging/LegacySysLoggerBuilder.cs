/*
 * Collects key/value context one entry at a time and, on Build, hands the same dictionary and log
 * factory to a new LegacySysLogger.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Diagnostics;
using Velletec.SysLog.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Velletec2Adapter.Logging
{
    internal class LegacySysLoggerBuilder : ISysLoggerBuilder
    {
        private readonly Func<ISysLogBase> _sysLogFactory;
        private readonly Dictionary<string,string> _context = new Dictionary<string, string>();

        public LegacySysLoggerBuilder(Func<ISysLogBase> sysLogFactory)
        {
            _sysLogFactory = sysLogFactory;
        }

        public ISysLoggerBuilder AddContext(string key, string value)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so each key can be added
            // once per builder.
            _context.Add(key, value);
            return this;
        }

        public ISysLogger Build()
        {
            // The logger receives this dictionary itself, so entries added after Build show up in
            // that logger too.
            return new LegacySysLogger(_sysLogFactory, _context);
        }
    }
}
