/*
 * Gives every tag in a CheckTagViewCollection a distinct preview colour, built from a start hue, a
 * hue step and ranges for saturation and luminance. Each setter passes its value through Trim with
 * that property's bounds, raises notifications for the dependent swatch colours and recomputes the
 * previews. No preview is applied while PreviewEnabled is false, and switching it off clears the
 * preview on every tag. The min and max pairs stay ordered: raising a minimum above its maximum
 * pulls the maximum up with it, and lowering a maximum below its minimum pulls the minimum down.
 */
using System;
using System.Linq;

using WelmeLio.Core.Common;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;

namespace VelriTro.WPFGUI.WindowView.Main.PanelLink.Model
  {
  public class ColorCalculator : NotificationObject
    {
    #region Constructor 

    public ColorCalculator ( CheckTagViewCollection tagView )
      {
      _tagView = tagView;
      }
    #endregion

    #region Private Fields

    private readonly CheckTagViewCollection _tagView;
    private bool _previewEnabled = false;
    /// <summary>
    /// The hue is in degrees (0 to 360); the step, saturation and luminance are in percent (0 to
    /// 100). Reset restores these defaults.
    /// </summary>
    private double _colorOffset = 180;
    private double _colorStep = 5;
    private double _saturationMin = 50;
    private double _saturationMax = 90;
    private double _luminanceMin = 50;
    private double _luminanceMax = 90;
    #endregion

    #region Public ViewModel Properties

    public bool PreviewEnabled
      {
      get => _previewEnabled;
      set
        {
        // Acts only when the flag actually changes.
        if ( SetAndNotify ( ref _previewEnabled , value ) )
          {
          if ( _previewEnabled )
            { UpdatePreviewColors ( ); }
          else
            { ResetPreviewColors ( ); }
          }
        }
      }

    public double ColorOffset
      {
      get => _colorOffset;
      set
        {
        value=value.Trim(0, 360);
        if ( SetAndNotify ( ref _colorOffset , value ) )
          {
          // Every swatch colour uses the offset as its hue, so all five are notified.
          RaisePropertyChanged(nameof(ColorPreview)); 
          RaisePropertyChanged(nameof(ColorSaturationMin)); 
          RaisePropertyChanged(nameof(ColorSaturationMax)); 
          RaisePropertyChanged(nameof(ColorLuminanceMin)); 
          RaisePropertyChanged(nameof(ColorLuminanceMax)); 
          UpdatePreviewColors();
          }
        }
      }

    public double ColorStep
      {
      get => _colorStep;
      set
        {
        value=value.Trim(0, 100);
        if ( SetAndNotify ( ref _colorStep , value ) )
          {
          UpdatePreviewColors();
          }
        }
      }

    public System.Windows.Media.Color ColorPreview
      {
      // A fixed 50% saturation and luminance shows the hue on its own.
      get => TransformColor.HSLtoColor ( new HSL ( _colorOffset , 0.5 , 0.5 ) , 255 );
      }

    public double SaturationMin
      {
      get => _saturationMin;
      set
        {
        value=value.Trim(0, 100);
        if ( SetAndNotify ( ref _saturationMin , value ) )
          {
          // The maximum is set through its property, so its notifications fire. Its own ordering
          // check then finds the two values equal and does nothing further. Example: with min 50
          // and max 90, setting min to 95 makes max 95.
          if ( _saturationMin>_saturationMax )
            { SaturationMax = _saturationMin; }
          RaisePropertyChanged(nameof(ColorSaturationMin));
          UpdatePreviewColors();
          }
        }
      }


    public System.Windows.Media.Color ColorSaturationMin
      {
      get => TransformColor.HSLtoColor ( new HSL ( _colorOffset , _saturationMin/100.0 , 0.5 ) , 0xFF );
      }

    public double SaturationMax
      {
      get => _saturationMax;
      set
        {
        value=value.Trim(0, 100);
        if ( SetAndNotify ( ref _saturationMax , value ) )
          {
          if ( _saturationMax<_saturationMin )
            { SaturationMin = _saturationMax; }
          RaisePropertyChanged(nameof(ColorSaturationMax));
          UpdatePreviewColors();
          }
        }
      }

    public System.Windows.Media.Color ColorSaturationMax
      {
      get => TransformColor.HSLtoColor ( new HSL ( _colorOffset , _saturationMax/100.0 , 0.5 ) , 0xFF );
      }

    public double LuminanceMin
      {
      get => _luminanceMin;
      set
        {
        value=value.Trim(0, 100);
        if ( SetAndNotify ( ref _luminanceMin , value ) )
          {
          if ( _luminanceMin>_luminanceMax )
            { LuminanceMax = _luminanceMin; }
          RaisePropertyChanged(nameof(ColorLuminanceMin));
          UpdatePreviewColors();
          }
        }
      }


    public System.Windows.Media.Color ColorLuminanceMin
      {
      get => TransformColor.HSLtoColor ( new HSL ( _colorOffset , 0.5 , _luminanceMin/100.0 ) , 0xFF );
      }

    public double LuminanceMax
      {
      get => _luminanceMax;
      set
        {
        value=value.Trim(0, 100);
        if ( SetAndNotify ( ref _luminanceMax , value ) )
          {
          if ( _luminanceMax<_luminanceMin )
            { LuminanceMin = _luminanceMax; }
          RaisePropertyChanged(nameof(ColorLuminanceMax));
          UpdatePreviewColors();
          }
        }
      }

    public  System.Windows.Media.Color ColorLuminanceMax
      {
      get => TransformColor.HSLtoColor ( new HSL ( _colorOffset , 0.5 , _luminanceMax/100.0 ) , 0xFF );
      }

    #endregion
    #region Updater

    public void Reset()
      {
      ColorOffset = 180;
      ColorStep = 5;
      SaturationMin = 50;
      SaturationMax = 90;
      LuminanceMin = 50;
      LuminanceMax = 90;
      // The setters recompute only on change, so this call refreshes the previews even when every
      // value already matched its default.
      UpdatePreviewColors();
      }
    #endregion
    #region Helpers

    /// <summary>
    /// Walks the tags in order. The hue advances by ColorStep percent of 360 for each tag, while
    /// saturation advances by a shared step. When saturation passes its maximum, it restarts at the
    /// minimum and luminance advances by the same step, wrapping to its own minimum.
    /// </summary>
    private void UpdatePreviewColors ( )
      {
      if ( !_previewEnabled )
        { return; }
      // This also guards the division by the tag count below.
      if ( _tagView.Count == 0 )
        { return; }
      double dblSaturationRange = _saturationMax-_saturationMin;
      double dblLuminanceRange = _luminanceMax-_luminanceMin;
      // Example: with the defaults (both ranges 40) and 8 tags, the step is 10. Saturation runs
      // 50, 60, 70, 80, 90 at luminance 50, and the sixth tag gets saturation 50 at luminance 60.
      // If both ranges are zero, only the hue varies between tags.
      double dblStep = ( dblSaturationRange+dblLuminanceRange ) / _tagView.Count;
      int intCounter = 0;
      double dblCurH = _colorOffset;
      double dblCurS = _saturationMin;
      double dblCurL = _luminanceMin;

      HSL hslCurr = new HSL();

      while ( intCounter < _tagView.Count )
        {
        hslCurr.Hue = dblCurH; 
        hslCurr.Saturation = dblCurS/100;
        hslCurr.Luminance = dblCurL/100;

        _tagView[intCounter].UpdatePreviewColor(TransformColor.HSLtoColor(hslCurr, 0xFF));
        //Increase the step into increasing saturation and luminance
        dblCurS += dblStep;
        if ( dblCurS>_saturationMax )
          {
          dblCurS = _saturationMin;
          dblCurL += dblStep;
          if ( dblCurL>_luminanceMax )
            { dblCurL = _luminanceMin; }
          }
        //Increase the step into increasing hue difference
        dblCurH += 360 * ( _colorStep/100 );
        // With the default step of 18 degrees per tag, 342 + 18 = 360 wraps to 0.
        dblCurH %= 360;
        intCounter++;
        }
      }

    /// <summary>
    /// Clears the preview on every tag so each shows its stored colour again.
    /// </summary>
    private void ResetPreviewColors()
      {
      for ( int intx = 0; intx<_tagView.Count; intx++ )
        {
        _tagView[intx].ResetPreviewColor();
        }
      }

    #endregion
    }
  }
