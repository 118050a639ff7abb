/*
 * Wraps a TagView so that a colour can be previewed before it is written to the tag. While a
 * preview colour is pending it overrides the tag's own colour for display. SavePreviewColor then
 * copies it into the model, or ResetPreviewColor drops it.
 */
using System;

using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro;

using VelriTro.Storage.Contract.Model.Composite;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink.Model
  {
  public class CheckTagView
    : WelmeLio.Core.MVVM.ViewModel.BoundTypesSync.ItemCheckSync<Guid , TagView>
    {
    #region Constructor

    public CheckTagView ( TagView tModel )
      : base ( tModel )
      {
      }

    #endregion Constructor

    #region ViewModelProperties 

    private int? _intPreviewColor = null;

    public int DisplayColor
      {
      // With no preview set, the stored tag colour shows.
      get => ( _intPreviewColor.HasValue )
        ? _intPreviewColor.Value : Model.DisplayColor;
      private set => SetAndNotify<int?> ( ref _intPreviewColor , value );
      }

    internal int? PreviewColor
      {
      get => _intPreviewColor;
      set
        {
        if ( !Equals ( _intPreviewColor , value ) )
          {
          _intPreviewColor = value;
          // DisplayColor is notified here because its value depends on the preview, so bound views
          // redraw the shown colour.
          RaisePropertyChanged ( nameof ( DisplayColor ) );
          }
        }
      }

    /// <summary>
    /// Returns true only when a preview existed and differed from the model. The preview is cleared
    /// in either case, and no change notification is raised here.
    /// </summary>
    public bool SavePreviewColor ( )
      {
      bool blUpdated = false;
      if ( _intPreviewColor.HasValue )
        {
        if ( Model.DisplayColor != _intPreviewColor.Value )
          {
          Model.DisplayColor = _intPreviewColor.Value;
          blUpdated = true;
          }
        _intPreviewColor = null;
        }
      return blUpdated;
      }

    public void UpdatePreviewColor(System.Windows.Media.Color color)
      {
      // The colour is stored as the int from ToARGB, the same form as Model.DisplayColor.
      PreviewColor = (int)(color.ToARGB ( ));
      }

    public void ResetPreviewColor()
      {
      PreviewColor = null;
      }
    #endregion
    }
  }
