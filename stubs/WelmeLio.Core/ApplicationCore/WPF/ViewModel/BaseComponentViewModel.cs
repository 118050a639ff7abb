// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
    /// <summary>A view model of a part of a window: it works in the zone of the window (or part) that made it.</summary>
    public abstract class BaseComponentViewModel : BaseCoreViewModel
    {
        protected BaseComponentViewModel(ZoneBase zoneParent)
        {
            Zone = zoneParent;
        }
    }
}
