/*
 * Gives access to a document and to its document, application and user option caches.
 */
using VelriTro.Engine.Document;

namespace VelriTro.WPFGUI.WindowView.Options.Interface
	{
	public interface ISettingsContainer
		{
		VelriTroDocument Document { get; }

		IOptionCache DocumentSettings { get; }
		IOptionCache ApplicationSettings { get; }
		IOptionCache UserSettings { get; }
		}
	}
