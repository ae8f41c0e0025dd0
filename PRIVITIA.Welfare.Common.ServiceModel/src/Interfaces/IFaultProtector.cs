using System;

namespace PRIVITIA.Welfare.Common.ServiceModel.Interfaces
{
    /// <summary>
    /// An interface for protecting service faults from occurring.
    /// </summary>
    public interface IFaultProtector
    {
        void Protect(Action action);

        T Protect<T>(Func<T> func);
    }
}
