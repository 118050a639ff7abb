using System.Windows;

using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;

using VelriTro.WPFGUI.WindowView.Main.Notification.Interface;
using VelriTro.WPFGUI.WindowView.Main.Notification.MessageBarItems;

namespace VelriTro.WPFGUI.WindowView.Main.Notification.MessageBar
  {
  /// <summary>
  /// This is the hard wired host of the 'Message Bar' subsystem where each window has its designated space to display
  /// 'light weight' messages, which the user is supposed to respond to within 
  /// about 2 - 10 seconds, just like the 'WindowsPhone 8' style
  /// 
  /// It is 'hostingg' one of the 'MessageBarItemModel' instances at any given time in its 'CurrentBarItem' property
  /// So the default state has ''CurrentBarItem = null' which means it is currently 'not' showing or hosting any message bar items.
  /// 
  /// The message bar host itself itself 'is visible' all the time, and its Visibility state does 'not 'change.
  /// 
  /// When a message needs to be displayed, the ViewModel of this instance needs to be assigned an 'CurrentBarItem'
  /// </summary>
  public class MessageBarHostModel : BaseViewModel
    , IMessageBarHost
    {
    public MessageBarHostModel ( )
      {
      }

    protected override void DisposeObject ( )
      {
      // Assigning null goes through the setter, so the hosted item is disposed before the base
      // disposal runs.
      CurrentBarItem = null;
      base.DisposeObject ( );
      }

    #region The Hard wired message bar host properties


    private IMessageBarItem _barItemCurrent = null;

    /// <summary>
    /// indicates the message bar item that is currently active. 
    /// When its value is null, then it means that currently no item is active.
    /// 
    /// When assigned a different non null value it will dispose of the currently active barItem
    /// On disposal this item will inform the SubSystem through the message receiver that it want to be closed,
    /// this then will dispose of the ViewModels
    /// </summary>
    public IMessageBarItem CurrentBarItem
      {
      get => _barItemCurrent;
      set
        {
        // Assigning the item that is already hosted does nothing. It is not disposed and no change
        // is raised.
        if ( !Equals ( _barItemCurrent , value ) )
          {
          // The outgoing item is disposed before the new one is stored, so at most one item is
          // alive at a time. The cached service lookups are dropped with it, so they are located
          // again on next use.
          if ( _barItemCurrent != null )
            {
            _barItemCurrent.Dispose ( );
            _barItemCurrent = null;
            _appEnvironmentService = null;
            _facilitiesService = null;
            _appProductService = null;
            _appLicenseService = null;
            }
          _barItemCurrent = value;
          RaisePropertyChanged ( nameof ( CurrentBarItem ) );
          // HaveMessage is computed from the field, so it has to be raised again on every change.
          RaisePropertyChanged ( nameof ( HaveMessage ) );
          }
        }
      }

    /// <summary>
    /// Read only, flag indicating that currently the messagebar host is hosting a message bar model.
    /// When this returns true then the message bar host will be visible in the application window.
    /// When it returns flase the message bar host will not be displayed.
    /// </summary>
    public bool HaveMessage => _barItemCurrent != null;

    private IAppEnvironmentService _appEnvironmentService;
    /// <summary>
    /// Located on first access and cached until the hosted item changes.
    /// </summary>
    public IAppEnvironmentService AppEnvironment =>
      _appEnvironmentService ?? ( _appEnvironmentService=ZoneApplication.Current.Services.Locate<IAppEnvironmentService> ( ) );

    private IAppFacilitiesService _facilitiesService = null;
    public IAppFacilitiesService AppFacilities =>
      _facilitiesService ?? ( _facilitiesService=ZoneApplication.Current.Services.Locate<IAppFacilitiesService> ( ) );

    private IAppProductService _appProductService = null;
    public IAppProductService AppProduct =>
      _appProductService ?? ( _appProductService=ZoneApplication.Current.Services.Locate<IAppProductService> ( ) );

    private IAppLicenseService _appLicenseService = null;
    public IAppLicenseService AppLicenses =>
      _appLicenseService ?? ( _appLicenseService=ZoneApplication.Current.Services.Locate<IAppLicenseService> ( ) );
    #endregion

    #region HostedMessage loaders
    public void ShowNewVersionMessage()
      {
      // Replaces, and so disposes, any message that is showing now. The new item gets this host.
      CurrentBarItem= new MessageBarItem_NewVersionModel(this);
      }
    public void CloseMessageBar()
      {
      // Disposes the current item and makes HaveMessage false.
      CurrentBarItem = null;
      }
    #endregion
    }
  }
