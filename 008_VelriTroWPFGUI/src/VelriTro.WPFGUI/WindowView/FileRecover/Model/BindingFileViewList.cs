/*
 * Keeps a bindable list of LocalFileHandle items. The base-constructor factory wraps each one in
 * an ItemCheck so a view can show it with a tick box, and the add and remove overrides leave all
 * the work to the base class.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using VelriTro.Engine.Document.FileCache;

namespace VelriTro.WPFGUI.WindowView.FileRecover.Model
{
	public class BindingFileViewList
		: BoundItemCollectionCheck<LocalFileHandle,ItemCheck<LocalFileHandle>>
	{
		public BindingFileViewList()
			: base(
				(file)
					=> new ItemCheck<LocalFileHandle>(file)
				)
		{
			return;
		}

		protected override void OnItemAdded(ItemCheck<LocalFileHandle> tModelView)
		{
			base.OnItemAdded(tModelView);
			return;
		}

		protected override void OnItemRemoving(ItemCheck<LocalFileHandle> tModelView)
		{
			base.OnItemRemoving(tModelView);
			return;
		}
	}
}
