/*
 * A selectable list of browser sources, each wrapped in an ItemSelect by the factory passed to the
 * base class.
 */
namespace VelriTro.WPFGUI.Model.Browser {
    using System.Collections.Generic;
    using System.Linq;
    using VelriTro.Engine.Browser;
    using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
    using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

    public class BrowserSourceCollection : BoundItemCollectionSelect<BrowserSource, ItemSelect<BrowserSource>> {
        public BrowserSourceCollection()
         : base(model => new ItemSelect<BrowserSource>(model)) {
        }

        public void LoadBrowsers(IEnumerable<BrowserEntry> enumBrowsers, bool includeDefault) {
            Load(enumBrowsers.Select(brw => new BrowserSource(brw)));

            if (includeDefault) {
                // The "Default" entry has an empty Identity. It is inserted at index 0 after
                // loading, so it always comes before the loaded browsers.
                base.Insert(0, new BrowserSource(new BrowserEntry() { Identity = string.Empty, Name = "Default" }));
            }
        }
    }
}
