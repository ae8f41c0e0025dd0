namespace PRIVITIA.Welfare.Common.Data;

/// <summary>
/// What the Database Object should do when a concurrency exception occurs
/// </summary>
public enum UpdateBehavior
{
    ///<summary>
    ///No transaction is used.  If concurrency exception occurs, will throw <see cref="ConcurrencyException"/>.
    ///</summary>
    Standard = 0,
    ///<summary>
    /// Performs the action, eating the <see cref="ConcurrencyException"/>.
    /// Not supported by all database types, will revert to exception
    ///</summary>
    Continue,
    ///<summary>
    /// Uses a commited transaction block and rolls back on failure, throws <see cref="ConcurrencyException"/>
    ///</summary>
    Transactional,
}
