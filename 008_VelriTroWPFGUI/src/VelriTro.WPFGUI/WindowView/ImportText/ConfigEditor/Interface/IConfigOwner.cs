/*
 * Owner of a config editor, exposing its column collection with change notification.
 */
using System.ComponentModel;

using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Interface
	{
	public interface IConfigOwner: INotifyPropertyChanged
		{
		IColumnCollection Columns { get; }
		}
	}
