/*
 * Declares getters taking zero to four arguments, variant like IFactory: an IProvider<string>
 * serves as an IProvider<object>, and an IProvider<object, object> as an IProvider<object,
 * string>.
 */
namespace PRIVITIA.Welfare.Common.Interfaces
{
    public interface IProvider<out TResult>
    {
        TResult Get();
    }

    public interface IProvider<out TResult, in T>
    {
        TResult Get(T arg);
    }

    public interface IProvider<out TResult, in T1, in T2>
    {
        TResult Get(T1 arg1, T2 arg2);
    }

    public interface IProvider<out TResult, in T1, in T2, in T3>
    {
        TResult Get(T1 arg1, T2 arg2, T3 arg3);
    }

    public interface IProvider<out TResult, in T1, in T2, in T3, in T4>
    {
        TResult Get(T1 arg1, T2 arg2, T3 arg3, T4 arg4);
    }
}
