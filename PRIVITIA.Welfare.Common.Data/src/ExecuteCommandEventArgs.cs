/*
 * Passes an IDbCommand to event handlers; the constructor sets it once, it is never replaced, and
 * null is not rejected.
 */
using System;
using System.Data;

namespace PRIVITIA.Welfare.Common.Data
{
    public class ExecuteCommandEventArgs : EventArgs
    {
        readonly IDbCommand _command;

        public ExecuteCommandEventArgs(IDbCommand command)
        {
            _command = command;
        }

        public IDbCommand Command { get { return _command; } }
    }
}
