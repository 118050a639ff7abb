// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Common
{
    /// <summary>Base of bindable models: raises PropertyChanged when a value changes.</summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Sets the field when the value differs, then tells notify the property name (and, in the two-argument form,
        /// the value it had) and raises PropertyChanged; false when nothing changed.
        /// </summary>
        protected bool SetAndNotifyChanging<T>(ref T field, T value, Action<string, object> notify, [CallerMemberName] string propertyName = null)
        {
            return SetAndNotifyChanging(ref field, value, propertyName, notify);
        }

        protected bool SetAndNotifyChanging<T>(ref T field, T value, Action<string> notify, [CallerMemberName] string propertyName = null)
        {
            return SetAndNotifyChanging(ref field, value, propertyName, notify);
        }

        protected bool SetAndNotifyChanging<T>(ref T field, T value, string propertyName, Action<string, object> notify)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            T oldValue = field;
            field = value;
            notify?.Invoke(propertyName, oldValue);
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected bool SetAndNotifyChanging<T>(ref T field, T value, string propertyName, Action<string> notify)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            notify?.Invoke(propertyName);
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
