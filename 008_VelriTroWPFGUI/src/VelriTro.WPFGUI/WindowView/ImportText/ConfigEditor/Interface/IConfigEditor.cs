/*
 * Contract for a change-notifying editor of an IConfiguration: bound once to an owner, filled from
 * or copied back to a configuration, and compared against one.
 */
using System.ComponentModel;

using VelriTro.Engine.ExchangeEdit.Interface;

namespace VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Interface
	{
	public interface IConfigEditor: INotifyPropertyChanged
		{
		void Initialise(IConfigOwner owner);

		void SetFrom(IConfiguration configuration);
		void AfterLoad(IConfiguration configurationLoaded);
		IConfiguration CopyTo(IConfiguration configuration,bool reset);
		IConfiguration ToConfiguration();

		void Differences(IConfiguration configuration,out bool loadChange,out bool saveChange);
		}
	}
