/*
 * Contract for choosing a source: the current selection, page and type, plus loading and saving a
 * LocationLayout.
 */
using VelriTro.Engine.Function.LocationMetaStore.Model;
using VelriTro.Engine.Model;
using VelriTro.WPFGUI.Constant;


namespace VelriTro.WPFGUI.Interfaces
{
    public interface ISourceSelector
    {
        SourceSelection Selection { get; }

        SourcePage SourcePage { get; }
        SourceType SourceType { get; }

        LocationLayout LoadLayout();

        void SaveLayout(LocationLayout locationLayout);
    }
}
