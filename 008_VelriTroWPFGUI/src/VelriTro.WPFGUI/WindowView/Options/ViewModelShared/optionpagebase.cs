/*
 * Base for option page view models. It holds the window model until the page is closed; the window
 * model calls PageOpen when a page is shown and PageClose when the page is replaced.
 */
using VelriTro.WPFGUI.WindowView.Options.Interface;
using WelmeLio.Core.Common;

namespace VelriTro.WPFGUI.WindowView.Options.ViewModelShared
{
    public abstract class OptionPageBase : NotificationObject
    {
        private WindowOptionsModel _settingsContainer;

        protected OptionPageBase(WindowOptionsModel settingsContainer)
        {
            _settingsContainer = settingsContainer;
        }

        protected internal virtual void PageClose()
        {
            // Overrides that skip the base call keep the reference, and HasContainer then stays
            // true.
            _settingsContainer = null;
        }

        protected internal abstract void PageOpen();

        public abstract string Title { get; }

        protected WindowOptionsModel SettingsContainer
        {
            get { return _settingsContainer; }
        }

        protected bool HasContainer
        {
            get { return _settingsContainer != null; }
        }
    }
}
