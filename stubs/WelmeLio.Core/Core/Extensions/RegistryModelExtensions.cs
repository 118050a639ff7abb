// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace WelmeLio.Core.Extensions
{
    /// <summary>Keeps a view model's property in step with what comes into and leaves its zone's registry.</summary>
    public static class RegistryModelExtensions
    {
        /// <summary>When the model that came is a TValue, sets the owner's property (() => Property) to it.</summary>
        public static void SetIfType<TOwner, TValue>(this TOwner owner, object model, Expression<Func<TOwner, TValue>> property)
        {
            if (model is TValue value)
            {
                Property(property).SetValue(owner, value);
            }
        }

        /// <summary>When the model that left is the TValue the owner's property holds, clears the property.</summary>
        public static void ResetIfType<TOwner, TValue>(this TOwner owner, object model, Expression<Func<TOwner, TValue>> property)
        {
            PropertyInfo info = Property(property);
            if (model is TValue && ReferenceEquals(info.GetValue(owner), model))
            {
                info.SetValue(owner, default(TValue));
            }
        }

        private static PropertyInfo Property<TOwner, TValue>(Expression<Func<TOwner, TValue>> property)
        {
            return (PropertyInfo)((MemberExpression)property.Body).Member;
        }
    }
}
