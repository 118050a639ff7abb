/*
 * Services that a message bar's host supplies (environment, facilities, product and licenses),
 * plus a call that closes the bar.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace VelriTro.WPFGUI.WindowView.Main.Notification.Interface
	{
	public interface IMessageBarHost
		{
		IAppEnvironmentService AppEnvironment { get; }
		IAppFacilitiesService AppFacilities { get; }
		IAppProductService AppProduct { get; }
		IAppLicenseService AppLicenses { get; }

		void CloseMessageBar();
		}
	}
