// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;

namespace WelmeLio.Core.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>The innermost exception of the chain: the first cause, whose message says what went wrong.</summary>
        public static Exception GetInnerException(this Exception exError)
        {
            while (exError.InnerException != null)
            {
                exError = exError.InnerException;
            }

            return exError;
        }
    }
}
