/*
 * Adds a whole sequence of context pairs to a builder in order and returns that same builder for
 * chaining.
 */
using System;
using System.Collections.Generic;

namespace Velletec.SysLog.Client.Abstractions
{
    public static class SysLoggerBuilderExtensions
    {
        public static ISysLoggerBuilder AddContext(this ISysLoggerBuilder builder,
            IEnumerable<KeyValuePair<string, string>>? context)
        {
            if (builder == null) throw new ArgumentNullException(nameof(builder));
            // A null sequence changes nothing, but a null builder has already been rejected by the
            // check above.
            if (context == null) return builder;

            foreach (var item in context) builder.AddContext(item.Key, item.Value);

            return builder;
        }
    }
}
