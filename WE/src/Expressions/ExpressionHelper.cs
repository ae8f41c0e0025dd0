/*
 * Extracts the member that a lambda such as x => x.Name accesses, and returns it as a
 * MemberExpression, a PropertyInfo or a property name. Every public overload casts its selector to
 * LambdaExpression and hands it to one private method per result kind. These chain:
 * GetPropertyName calls GetPropertyInfo, which calls GetPropertyExpression, which calls
 * ToMemberExpression, and each layer adds its own check.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace WE.Expressions
{
    public static class ExpressionHelper
    {
        public static MemberExpression GetPropertyExpression<TEntity, TProperty>(Expression<Func<TEntity, TProperty>> propertySelector)
        {
            return ExpressionHelper.GetPropertyExpression((LambdaExpression)propertySelector);
        }

        /// <summary>
        /// Selectors typed Func&lt;TEntity, object&gt; box value-type properties, which is why
        /// ToMemberExpression must unwrap a conversion node.
        /// </summary>
        public static MemberExpression GetPropertyExpression<TEntity>(Expression<Func<TEntity, object>> propertySelector)
        {
            return ExpressionHelper.GetPropertyExpression((LambdaExpression)propertySelector);
        }

        public static MemberExpression GetPropertyExpression<TProperty>(Expression<Func<TProperty>> propertySelector)
        {
            return ExpressionHelper.GetPropertyExpression((LambdaExpression)propertySelector);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null selector and InvalidOperationException when the
        /// body, even after unwrapping one conversion, is not a member access; a method call such
        /// as x =&gt; x.ToString() fails here.
        /// </summary>
        private static MemberExpression GetPropertyExpression(LambdaExpression propertySelector)
        {
            if (propertySelector == null)
            {
                throw new ArgumentNullException("propertySelector");
            }
            MemberExpression memberExpression = ExpressionHelper.ToMemberExpression(propertySelector.Body);
            if (memberExpression == null)
            {
                throw new InvalidOperationException("Expression is not an access expression.");
            }
            return memberExpression;
        }

        public static PropertyInfo GetPropertyInfo<TEntity, TProperty>(Expression<Func<TEntity, TProperty>> propertySelector)
        {
            return ExpressionHelper.GetPropertyInfo((LambdaExpression)propertySelector);
        }

        public static PropertyInfo GetPropertyInfo<TEntity>(Expression<Func<TEntity, object>> propertySelector)
        {
            return ExpressionHelper.GetPropertyInfo((LambdaExpression)propertySelector);
        }

        public static PropertyInfo GetPropertyInfo<TProperty>(Expression<Func<TProperty>> propertySelector)
        {
            return ExpressionHelper.GetPropertyInfo((LambdaExpression)propertySelector);
        }

        /// <summary>
        /// A field selector passes GetPropertyExpression but fails here, because its Member is a
        /// FieldInfo rather than a PropertyInfo.
        /// </summary>
        private static PropertyInfo GetPropertyInfo(LambdaExpression propertySelector)
        {
            PropertyInfo propertyInfo = ExpressionHelper.GetPropertyExpression(propertySelector).Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new InvalidOperationException("Member in expression is not a property.");
            }
            return propertyInfo;
        }

        public static string GetPropertyName<TEntity, TProperty>(Expression<Func<TEntity, TProperty>> propertySelector)
        {
            return ExpressionHelper.GetPropertyName((LambdaExpression)propertySelector);
        }

        public static string GetPropertyName<TEntity>(Expression<Func<TEntity, object>> propertySelector)
        {
            return ExpressionHelper.GetPropertyName((LambdaExpression)propertySelector);
        }

        public static string GetPropertyName<TProperty>(Expression<Func<TProperty>> propertySelector)
        {
            return ExpressionHelper.GetPropertyName((LambdaExpression)propertySelector);
        }

        private static string GetPropertyName(LambdaExpression propertySelector)
        {
            return ExpressionHelper.GetPropertyInfo(propertySelector).Name;
        }

        /// <summary>
        /// With an object result type, x =&gt; x.Age becomes Convert(x.Age); unwrapping that
        /// UnaryExpression recovers the member access. Only one level is unwrapped, and when the
        /// operand is not a member the fallback cast of the unary node itself gives null.
        /// </summary>
        private static MemberExpression ToMemberExpression(Expression expression)
        {
            if (!(expression is UnaryExpression unaryExpression))
                return (expression as MemberExpression);
            return (unaryExpression.Operand as MemberExpression) ?? (expression as MemberExpression);
        }
    }
}
