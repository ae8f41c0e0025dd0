/*
 * Declares factories taking zero to four arguments. TResult is covariant and the arguments
 * contravariant, so an IFactory<string, object> can serve where an IFactory<object, string> is
 * wanted.
 */
namespace PRIVITIA.Welfare.Common.Interfaces
{
    public interface IFactory<out TResult>
    {
        TResult Create();
    }

    public interface IFactory<out TResult, in T>
    {
        TResult Create(T arg);
    }

    public interface IFactory<out TResult, in T1, in T2>
    {
        TResult Create(T1 arg1, T2 arg2);
    }

    public interface IFactory<out TResult, in T1, in T2, in T3>
    {
        TResult Create(T1 arg1, T2 arg2, T3 arg3);
    }

    public interface IFactory<out TResult, in T1, in T2, in T3, in T4>
    {
        TResult Create(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
    }
}
