/*
 * Base for component view models bound to a VelriTroDocument: it keeps the current document,
 * exposes HaveDocument, and calls subclass hooks before and after each swap. The document can be
 * taken from the zone registry by AlignModels or updated as models enter and leave the registry.
 * Disposal sets it to null, so the hooks also run during teardown.
 */
using System.Linq.Expressions;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Extensions;
using VelriTro.Engine.Document;

namespace VelriTro.WPFGUI.WindowView.Shared
{
  public abstract class VelriTroDocumentViewModel :
    BaseComponentViewModel
  {
    private VelriTroDocument _linkerDocument;

    protected VelriTroDocumentViewModel(ZoneBase zoneParent) : base(zoneParent)
    {
      InDesignMode();
    }

    protected override void DisposeObject()
    {
      InDesignMode();
      // Setting null runs OnDocumentChanging and OnDocumentChanged before the base class disposes.
      VelriTroDocument = null;
      base.DisposeObject();
    }

    public bool HaveDocument => _linkerDocument != null;

    protected virtual void OnDocumentChanging()
    {
    }

    protected virtual void OnDocumentChanged()
    {
    }

    public VelriTroDocument VelriTroDocument
    {
      get => _linkerDocument;
      set
      {
        if (!Equals(_linkerDocument, value))
        {
          // Runs while the old document is still set, so subclasses can detach from it.
          OnDocumentChanging();
          _linkerDocument = value;
          OnDocumentChanged();
          RaisePropertyChanged(nameof(HaveDocument));
        }
      }
    }


    protected virtual void AlignModels()
    {
      // Assigning through the property fires the hooks only when the located document differs.
      VelriTroDocument = Zone.Registery.Locate<VelriTroDocument>();
    }

    protected override void OnRegistryModelAdded(object viewModel)
    {
      this.SetIfType<VelriTroDocumentViewModel, VelriTroDocument>(viewModel, obj => VelriTroDocument);
      base.OnRegistryModelAdded(viewModel);
    }

    protected override void OnRegistryModelRemoved(object viewModel)
    {
      this.ResetIfType<VelriTroDocumentViewModel, VelriTroDocument>(viewModel, obj => VelriTroDocument);
      base.OnRegistryModelRemoved(viewModel);
    }
  }
}
