// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Windows.Input;
using WelmeLio.Core.MVVM.ViewModel;

namespace WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces
{
    /// <summary>A view that shows a view model and brings its own command bindings.</summary>
    public interface IViewModelContainer
    {
        BaseViewModel LocalViewModel { get; }

        CommandBindingCollection RoutedCommandBindings { get; }
    }
}
