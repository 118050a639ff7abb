/*
 * Base window view model that calls InDesignMode on construction and disposal and passes registry
 * add and remove notifications straight to BaseWindowViewModel.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;


namespace VelriTro.WPFGUI.WindowView.Shared
{
  public abstract class VelriTroWindowViewModel :
    BaseWindowViewModel
  {
    protected VelriTroWindowViewModel()
    {
      InDesignMode();
    }

    protected override void DisposeObject()
    {
      InDesignMode();
      base.DisposeObject();
    }

    protected override void OnRegistryModelAdded(object viewModel)
    {
      base.OnRegistryModelAdded(viewModel);
    }

    protected override void OnRegistryModelRemoved(object viewModel)
    {
      base.OnRegistryModelRemoved(viewModel);
    }
  }
}
