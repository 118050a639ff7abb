// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.ComponentModel;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
    /// <summary>
    /// Base of the application's view models: the zone the view model works in (its mediator and registry), told of
    /// what enters and leaves the zone's registry, and the application's services.
    /// </summary>
    public abstract class BaseCoreViewModel : BaseViewModel
    {
        private ZoneBase _zone;

        /// <summary>True while a designer (not the running application) creates the view model.</summary>
        public static bool InDesignMode()
        {
            return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        /// <summary>
        /// The zone the view model works in. Setting it calls OnZoneChanging while the old zone is still set, drops the
        /// handlers the view model registered there, then calls OnZoneChanged.
        /// </summary>
        public ZoneBase Zone
        {
            get => _zone;
            set
            {
                if (ReferenceEquals(_zone, value))
                {
                    return;
                }

                if (_zone != null)
                {
                    OnZoneChanging();
                    _zone.Mediator.Unregister(this);
                    _zone.Registery.ModelAdded -= OnRegistryModelAdded;
                    _zone.Registery.ModelRemoved -= OnRegistryModelRemoved;
                }

                _zone = value;
                if (_zone != null)
                {
                    _zone.Registery.ModelAdded += OnRegistryModelAdded;
                    _zone.Registery.ModelRemoved += OnRegistryModelRemoved;
                }

                OnZoneChanged();
                RaisePropertyChanged();
            }
        }

        /// <summary>The zone of the view area the view model is in: its zone, or the nearest area zone above it.</summary>
        public ZoneArea AreaZone
        {
            get
            {
                for (ZoneBase zone = _zone; zone != null; zone = zone.Parent)
                {
                    if (zone is ZoneArea area)
                    {
                        return area;
                    }
                }

                return null;
            }
        }

        public IViewManagerService ViewManager => ZoneApplication.Current.Services.Locate<IViewManagerService>();

        public IAppFacilitiesService AppFacilities => ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

        public IAppEnvironmentService AppEnvironment => ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

        public IAppLicenseService AppLicenses => ZoneApplication.Current.Services.Locate<IAppLicenseService>();

        /// <summary>The product's description; null when none is registered.</summary>
        public IAppProductService AppProduct => ZoneApplication.Current.Services.TryLocate<IAppProductService>();

        protected override void DisposeObject()
        {
            Zone = null;
            base.DisposeObject();
        }

        protected virtual void OnZoneChanging()
        {
        }

        protected virtual void OnZoneChanged()
        {
        }

        /// <summary>An object came into the zone's registry.</summary>
        protected virtual void OnRegistryModelAdded(object viewModel)
        {
        }

        /// <summary>An object left the zone's registry.</summary>
        protected virtual void OnRegistryModelRemoved(object viewModel)
        {
        }
    }
}
