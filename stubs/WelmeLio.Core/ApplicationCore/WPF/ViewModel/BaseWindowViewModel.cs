// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
    /// <summary>
    /// A window's view model: the view manager gives it its zone; it keeps its own settings in the user settings and
    /// hears of licence changes broadcast in the application zone.
    /// </summary>
    public abstract class BaseWindowViewModel : BaseCoreViewModel
    {
        private Setting _viewSettings;

        protected BaseWindowViewModel()
        {
            ZoneApplication.Current.Mediator.Register<MsgLicenseChanged>(this, Handler_LicenseChanged);
        }

        /// <summary>The window's settings: the user settings' node "Views/" + the view model's type name.</summary>
        public Setting ViewSettings => _viewSettings ??= AppFacilities.UserSettings.AddPath("Views/" + GetType().Name);

        /// <summary>Called by the view when its window becomes the active one.</summary>
        public void ViewActivated()
        {
            OnViewActivated();
        }

        protected override void DisposeObject()
        {
            ZoneApplication.Current.Mediator.Unregister(this);
            base.DisposeObject();
        }

        protected virtual void OnViewActivated()
        {
        }

        protected virtual void OnLicenseChanged(MsgLicenseChanged licenseChanged)
        {
        }

        private bool Handler_LicenseChanged(object sender, MsgLicenseChanged licenseChanged)
        {
            OnLicenseChanged(licenseChanged);
            return false;
        }
    }
}
