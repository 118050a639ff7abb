/*
 * Wraps a BrowserEntry for data binding. Its text properties pass straight through, and Icon
 * builds an image the first time it is read and then keeps it for the object's lifetime.
 */
using System.Windows.Interop;
using System.Windows.Media;
using WelmeLio.Windows.API.Helper;
using VelriTro.Engine.Helper;

namespace VelriTro.WPFGUI.Model.DataBind;

public class BrowserSource
{
    private readonly BrowserEntry _browserEntry;
    private ImageSource _imageIcon;

    public BrowserSource(BrowserEntry browserEntry)
    {
        _browserEntry = browserEntry;
    }

    public string Identity => _browserEntry.Identity;
    public string Name => _browserEntry.Name;
    public string Path => _browserEntry.Path;
    public string IconPath => _browserEntry.IconPath;
    public string Version => _browserEntry.Version;

    public BrowserEntry BrowserEntry => _browserEntry;

    public ImageSource Icon
    {
        get
        {
            if (_imageIcon is null &&
                !string.IsNullOrEmpty(_browserEntry.IconPath))
            {
                // The extracted icon is disposed when this block ends, after the bitmap has been
                // built from its handle.
                using var icon = Shell.ExtractIcon(_browserEntry.IconPath, false);

                _imageIcon = Imaging.CreateBitmapSourceFromHIcon(
                    icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }

            // An empty IconPath ends up here. The shared resource is cached as well, so later
            // reads skip both branches.
            if (_imageIcon is null)
                _imageIcon = (ImageSource)System.Windows.Application.Current.FindResource("hyperlink-small");

            return _imageIcon;
        }
    }
}
