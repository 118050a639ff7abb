// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.ComponentModel;

namespace WelmeLio.Core.MVVM.Extensions
{
    public static class ParameterExtensions
    {
        /// <summary>
        /// A command parameter as T: the parameter itself when it is a T, converted when it is text (an enum name, a
        /// number...), else the default.
        /// </summary>
        public static T GetParameter<T>(this object objParam, T tDefault)
        {
            if (objParam is T typed)
            {
                return typed;
            }

            if (objParam is string strParam)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter.CanConvertFrom(typeof(string)))
                {
                    try
                    {
                        return (T)converter.ConvertFromInvariantString(strParam);
                    }
                    catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is NotSupportedException)
                    {
                        return tDefault;
                    }
                }
            }

            return tDefault;
        }
    }
}
