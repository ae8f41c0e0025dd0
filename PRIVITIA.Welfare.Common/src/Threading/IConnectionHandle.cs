/*
 * A disposable wrapper around one connection, with an IsDead flag the holder can set as well as
 * read.
 */
namespace PRIVITIA.Welfare.Common.Threading
{
    using System;
    
    public interface IConnectionHandle<out TConnection> : IDisposable
    {
        TConnection Connection { get; }
        bool IsDead { get; set; }
    }
}
