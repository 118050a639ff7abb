/*
 * Selectable list of browser sources. Each BrowserEntry is wrapped in a BrowserSource, and each
 * source is wrapped in an ItemSelect.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using System.Collections.Generic;
using System.Linq;
using VelriTro.Engine.Browser;
using VelriTro.WPFGUI.Model.Browser;

namespace VelriTro.WPFGUI.WindowView.Options.Component;

public class BrowserCollection : BoundItemCollectionSelect<BrowserSource, ItemSelect<BrowserSource>>
{
    public BrowserCollection() : base(model => new ItemSelect<BrowserSource>(model))
    { }

    public void LoadBrowsers(IEnumerable<BrowserEntry> enumBrowsers, bool includeDefault)
    {
        Load(enumBrowsers.Select(brw => new BrowserSource(brw)));

        // The optional entry has an empty Identity and the name "Default", and it is inserted
        // ahead of the loaded browsers.
        if (includeDefault)
        {
            Insert(0, new BrowserSource(new BrowserEntry()
            {
                Identity = string.Empty,
                Name = "Default",
            }));
        }
    }
}
