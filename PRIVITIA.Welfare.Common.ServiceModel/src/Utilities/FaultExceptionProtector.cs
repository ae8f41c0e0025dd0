/*
 * Runs an action or function and converts any exception other than FaultException<TDetail> into
 * one, using a factory supplied at construction. Typed faults are rethrown unchanged. The explicit
 * IFaultProtector members delegate to the virtual ProtectAction and ProtectFunc, which subclasses
 * can override.
 */
using System;
using System.ServiceModel;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel.Interfaces;
namespace PRIVITIA.Welfare.Common.ServiceModel.Utilities
{
	public class FaultExceptionProtector<TDetail> : IFaultProtector
	{
		protected readonly Func<Exception, FaultException<TDetail>> FaultExceptionFactoryFunc;
		public FaultExceptionProtector(Func<Exception, FaultException<TDetail>> faultExceptionFactoryFunc)
		{
			// This check also rejects a null IFactory, because ToFunc maps it to null.
			if (faultExceptionFactoryFunc == null)
			{
				throw new ArgumentNullException("faultExceptionFactoryFunc");
			}
			FaultExceptionFactoryFunc = faultExceptionFactoryFunc;
		}
		public FaultExceptionProtector(IFactory<FaultException<TDetail>, Exception> faultExceptionFactory)
			: this(ToFunc(faultExceptionFactory))
		{
		}
		#region IFaultProtector Members
		void IFaultProtector.Protect(Action action)
		{
			this.ProtectAction(action);
		}
		T IFaultProtector.Protect<T>(Func<T> func)
		{
			return this.ProtectFunc(func);
		}
		#endregion
		public virtual void ProtectAction(Action action)
		{
			try
			{
				action();
			}
			catch (FaultException<TDetail>)
			{
				// Rethrowing keeps the original stack trace and avoids wrapping a fault that is
				// already of the right type.
				throw;
			}
			catch (Exception e)
			{
				throw FaultExceptionFactoryFunc(e);
			}
		}
		public virtual T ProtectFunc<T>(Func<T> func)
		{
			try
			{
				return func();
			}
			catch (FaultException<TDetail>)
			{
				throw;
			}
			catch (Exception e)
			{
				throw FaultExceptionFactoryFunc(e);
			}
		}
		private static Func<Exception, FaultException<TDetail>> ToFunc(IFactory<FaultException<TDetail>, Exception> faultExceptionFactory)
		{
			if (faultExceptionFactory != null)
				return faultExceptionFactory.Create;
			return null;
		}
	}
}
