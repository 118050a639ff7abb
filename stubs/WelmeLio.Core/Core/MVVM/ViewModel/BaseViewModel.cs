// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Interface;

namespace WelmeLio.Core.MVVM.ViewModel
{
    /// <summary>Base of view models: property change notification and a single Dispose that runs DisposeObject.</summary>
    public abstract class BaseViewModel : NotificationObject, IViewModel
    {
        private bool _bDisposed;

        public void Dispose()
        {
            if (_bDisposed)
            {
                return;
            }

            _bDisposed = true;
            DisposeObject();
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases what the view model holds; overrides call the base last.</summary>
        protected virtual void DisposeObject()
        {
        }

        /// <summary>Raises PropertyChanged for the property the expression reads (() => Property).</summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>As SetAndNotify, for the property the expression reads (() => Property).</summary>
        protected bool SetAndNotify<T>(ref T field, T value, Expression<Func<T>> property)
        {
            return SetAndNotify(ref field, value, ((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>As SetAndNotify; with bAlways, PropertyChanged is raised even when the value is the same.</summary>
        protected bool SetAndNotify<T>(ref T field, T value, string propertyName, bool bAlways)
        {
            if (SetAndNotify(ref field, value, propertyName))
            {
                return true;
            }

            if (bAlways)
            {
                RaisePropertyChanged(propertyName);
            }

            return false;
        }

        /// <summary>As SetAndNotify; the value replaced is disposed when it is disposable.</summary>
        protected bool SetAndNotifyDispose<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            T previous = field;
            if (!SetAndNotify(ref field, value, propertyName))
            {
                return false;
            }

            (previous as IDisposable)?.Dispose();
            return true;
        }
    }
}
