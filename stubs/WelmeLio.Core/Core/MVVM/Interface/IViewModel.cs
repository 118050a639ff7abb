// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.ComponentModel;

namespace WelmeLio.Core.MVVM.Interface
{
    /// <summary>A view model: bindable and disposable.</summary>
    public interface IViewModel : INotifyPropertyChanged, IDisposable
    {
    }
}
