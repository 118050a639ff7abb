/*
 * A sorted collection of CheckTagView wrappers kept in step with TagView models by Guid key. Each
 * model gets its wrapper from the factory lambda, and TagComparer sets the order. Find and IndexOf
 * take predicates over Tag rather than TagView.
 */
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;

using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.WPFGUI.Model.Comparer;
using VelriTro.WPFGUI.Model.Interface;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink.Model
  {
  public class CheckTagViewCollection
    : BoundItemCollectionCheckSync<System.Guid , TagView , CheckTagView>
    , ITagViewCollection
    {
    #region Constructor 

    public CheckTagViewCollection ( ) :
            base ( tag => new CheckTagView ( tag ) )
      {
      SortComparer = new TagComparer ( );
      }

    #endregion Constructor 

    #region ModelCollectionProperties 

    public new TagView Find(System.Func<Storage.Contract.Model.Storage.Tag , bool> func)
      {
      // Each element is cast to Tag before the predicate is tested.
      return base.Find ( o=> func( ( Storage.Contract.Model.Storage.Tag ) o ) );
      }

    public new int IndexOf(System.Func<Storage.Contract.Model.Storage.Tag , bool> func)
      {
      return base.IndexOf ( o=> func( ( Storage.Contract.Model.Storage.Tag ) o ) );
      }

    #endregion
    }
  }
