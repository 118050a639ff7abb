/*
 * Wraps a browser entry for display. Identity, name, path, icon path and version are passed
 * straight through from the entry, and a WPF image for its icon is built on first request and then
 * cached.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelmeLio.Windows.API.Helper;
using VelriTro.Engine.Browser;

namespace VelriTro.WPFGUI.Model.Browser;

public class BrowserSource
{
	private readonly BrowserEntry _browserEntry;

	private ImageSource? _imageIcon;

	public BrowserSource(BrowserEntry browserEntry)
	{
		_browserEntry = browserEntry;
	}

	public string Identity => _browserEntry.Identity;

	public string Name => _browserEntry.Name;

	public string Path => _browserEntry.Path;

	public string? IconPath => _browserEntry.IconPath;

	public string? Version => _browserEntry.Version;

	public BrowserEntry? BrowserEntry => _browserEntry;

	public ImageSource? Icon
	{
		get
		{
			// The shell icon is extracted only while nothing is cached and an icon path exists, so
			// the file is read once per instance.
			if ((_imageIcon == null) && !string.IsNullOrEmpty(_browserEntry.IconPath))
			{
				// The System.Drawing icon is disposed once converted; only the bitmap source built
				// from its handle is kept.
				using (Icon icon = Shell.ExtractIcon(_browserEntry.IconPath, false))
				{
					_imageIcon = Imaging.CreateBitmapSourceFromHIcon(
						icon.Handle,
						Int32Rect.Empty,
						BitmapSizeOptions.FromEmptyOptions());
				}
			}

			// The fallback resource is cached just like an extracted icon, so an entry without an
			// icon path looks the resource up only once.
			if (_imageIcon == null)
				// set the icon to a standard one.
				_imageIcon = (ImageSource)Application.Current.FindResource("hyperlink-small");

			return _imageIcon;
		}
	}
}
