/*
 * Base of decorators of a factory: Create passes to the decorated factory; subclasses override it
 * to add to what the factory does.
 */
using System;
using PRIVITIA.Welfare.Common.Interfaces;

namespace PRIVITIA.Welfare.Common.Factories
{
    public abstract class FactoryDecorator<TResult, T> : IFactory<TResult, T>
    {
        private readonly IFactory<TResult, T> _factory;

        protected FactoryDecorator(IFactory<TResult, T> factory)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public virtual TResult Create(T arg)
        {
            return _factory.Create(arg);
        }
    }
}
