/*
 * Passes a created IDbConnection to event handlers, which may replace it through the setter. The
 * constructor accepts null without checking, but the setter throws on null, so a handler cannot
 * clear it.
 */
using System;
using System.Data;

namespace PRIVITIA.Welfare.Common.Data
{
    public class CreateConnectionEventArgs : EventArgs
    {
        IDbConnection _connection;

        public CreateConnectionEventArgs(IDbConnection connection)
        {
            _connection = connection;
        }

        public IDbConnection Connection
        {
            get { return _connection; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value), "Connection cannot be set to null");
                }

                _connection = value;
            }
        }
    }
}
