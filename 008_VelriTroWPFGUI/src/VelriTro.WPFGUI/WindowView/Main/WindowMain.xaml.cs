/*
 * Main ribbon window of the application, which translates WPF routed commands, window events and
 * mediator messages into calls on its WindowMainModel data context. The constructor wires the
 * window events, sets the background-activity popup placement, installs one lazily built set of
 * command bindings and registers for MsgShowOptions. Each Action handler forwards to the matching
 * model command, and each Can handler asks the same command whether it may run. Loaded restores
 * the saved window position and Closed writes it back to the same "Position" settings path before
 * it unhooks the bindings and events that the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelriTro.WPFGUI.Messages;
using VelriTro.WPFGUI.WindowView.Main.Control;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.WPFGUI.AttachedProperties;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using VelriTro.WPFGUI.Commands;
using VelriTro.WPFGUI.Constant;
using Microsoft.Win32;
using WelmeLio.ApplicationCore.WPF.Helper;
using Fluent;
using VelriTro.WPFGUI.WindowView.Main.Model;
using VelriTro.WPFGUI.WindowView.Main.Behaviours;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.WPFGUI.Behavior.DragDrop.Specialized;
using System.Windows.Controls.Primitives;

namespace VelriTro.WPFGUI.WindowView.Main
{
    /// <summary>
    /// Interaction logic for WindowMain.xaml
    /// </summary>
    public partial class WindowMain : RibbonWindow,
        IBannerWindow, IViewModelContainer
    {
        /// <summary>
        /// Cache for the binding set that RoutedCommandBindings builds on first read, so later
        /// reads return the same collection.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;


        /// <summary>
        /// Needs ZoneApplication.Current to be a ZoneBase with a mediator, because the constructor
        /// casts it directly to register the options message.
        /// </summary>
        public WindowMain()
        {
            InitializeComponent();

            // These four subscriptions are removed again in WindowView_Closed, which keeps the
            // pairs matched.
            Loaded += WindowMain_Loaded;
			PreviewMouseDoubleClick += WindowMain_PreviewMouseDoubleClick;
			Closing += WindowView_Closing;
			Closed += WindowView_Closed;

            // WPF consults this callback only when the popup's Placement is Custom; it supplies
            // the four corner candidates built below.
            popupBackgroundActivity.CustomPopupPlacementCallback = GetPopupPlacementBackgroundActivity;
			// The bindings sit on the window, so a command raised anywhere inside it bubbles up to
			// these handlers unless a nearer element binds it first.
			CommandBindings.AddRange(RoutedCommandBindings);
            ((ZoneBase)ZoneApplication.Current).Mediator.Register<MsgShowOptions>(this, Handler_MsgShowOptions);
        }

        #region private fields

        #endregion

        #region public properties

        /// <summary>
        /// Hard cast: yields null when DataContext is null, but throws if DataContext holds another
        /// type; the handlers' null checks cover only the first case.
        /// </summary>
        public WindowMainModel ViewModel => (WindowMainModel)DataContext;

        /// <summary>
        /// Uses "as", so a DataContext of another type gives null here rather than an exception.
        /// </summary>
        public BaseViewModel LocalViewModel => DataContext as WindowMainModel;

        #endregion

        #region routed command handling

        /// <summary>
        /// Built once and reused. A binding given without a CanExecute handler, such as New, Open,
        /// About, CheckVersion, ManageLicenses and Exit, is treated by WPF as always executable
        /// because it has an Executed handler.
        /// </summary>
        public CommandBindingCollection RoutedCommandBindings
		{
			get
			{
				// The ??= assignment means the list is created on the first read only; later reads
				// skip the initializer.
				_routedCommandBindings ??= new CommandBindingCollection
				{
					new CommandBinding(LocalCommands.MessageBarClose,		ActionMessageBarClose,		CanMessageBarClose),

					new CommandBinding(LocalCommands.ClearFilter,			ActionClearFilter,			CanClearFilter),

					new CommandBinding(ApplicationCommands.New,				ActionNew),
					new CommandBinding(ApplicationCommands.Open,			ActionOpen),
					new CommandBinding(ApplicationCommands.Close,			ActionClose,				CanClose),
					new CommandBinding(ApplicationCommands.Find,			ActionFind,					CanFind),
					new CommandBinding(LocalCommands.AddTag,				ActionAddTagNew,			CanAddTagNew),
					
					new CommandBinding(LocalCommands.StartCheckLinks,		ActionCheckLinks,			CanCheckLinks),
					new CommandBinding(LocalCommands.StartFetchIcons,		ActionFetchIcons,			CanFetchIcons),
					new CommandBinding(LocalCommands.StartAutoFileLinks,	ActionAutoFileLinks,		CanAutoFileLinks),
					new CommandBinding(LocalCommands.DeleteAll,				ActionDeleteAll,			CanDeleteAll),

					new CommandBinding(LocalCommands.ShowSourcePanel,		ActionShowSourcePanel,		CanShowSourcePanel),
					new CommandBinding(LocalCommands.ShowUtilityPanel,		ActionShowUtilityPanel,		CanActionShowUtilityPanel),
					new CommandBinding(LocalCommands.ShowLinkPanel,			ActionShowLinkPanel,		CanShowLinkPanel),
					
					new CommandBinding(LocalCommands.NavigateToFolder,		ActionNavigateToFolder,		CanNavigateToFolder),
					new CommandBinding(LocalCommands.NavigateToTag,			ActionNavigateToTag,		CanNavigateToTag),

					new CommandBinding(LocalCommands.ShowEditAutoFile,		ActionShowEditAutoFile,		CanShowEditAutoFile),

					new CommandBinding(LocalCommands.ShowExportExternal,	ActionShowExportExternal,	CanShowExportExternal),

					new CommandBinding(LocalCommands.ShowImportExchange,	ActionShowImportExchange,	CanShowImportExchange),
					new CommandBinding(LocalCommands.ShowImportExternal,	ActionShowImportExternal,	CanShowImportExternal),
					new CommandBinding(LocalCommands.ShowImportText,		ActionShowImportText,		CanShowImportText),
					new CommandBinding(LocalCommands.ShowImportSite,		ActionShowImportSite,		CanShowImportSite),
					new CommandBinding(LocalCommands.ShowImportTags,		ActionShowImportTags,		CanShowImportTags),

					new CommandBinding(CoreCommands.Options,				ActionShowOptions,			CanShowOptions),
					new CommandBinding(CoreCommands.About,					ActionAbout),

					new CommandBinding(CoreCommands.CheckLicense,   		ActionCheckLicense,         CanCheckLicense),
                    new CommandBinding(CoreCommands.CheckVersion,   		ActionCheckVersion),
                    new CommandBinding(CoreCommands.CheckNetwork,           ActionCheckNetwork,         CanCheckNetwork),

                    new CommandBinding(CoreCommands.ManageLicenses,			ActionManageLicenses),

					new CommandBinding(CoreCommands.Exit,					ActionExit),
				};

				// The constructor adds these same binding objects to CommandBindings, and Closed
				// clears them from there.
				return _routedCommandBindings;
			}
		}

		#region MessageBar

		/// <summary>
		/// The routed command's parameter passes straight through to the model command.
		/// </summary>
		private void ActionMessageBarClose(object sender, ExecutedRoutedEventArgs e)
		{
			// Before a DataContext exists the command does nothing instead of failing.
			if (ViewModel == null)
				return;
			ViewModel.CommandMessageBarClose.Execute(e.Parameter);
		}

		/// <summary>
		/// When there is no model, CanExecute keeps its default of false, so the message bar close
		/// control stays disabled.
		/// </summary>
		private void CanMessageBarClose(object sender, CanExecuteRoutedEventArgs e)
		{
			if (ViewModel == null)
				return;
			e.CanExecute = ViewModel.CommandMessageBarClose.CanExecute(e.Parameter);
		}

		#endregion

		#region ClearFilter

		/// <summary>
		/// Resets the filter held by the source selector, which is a nested model and not the
		/// window model itself.
		/// </summary>
		private void ActionClearFilter(object sender, ExecutedRoutedEventArgs e) { ViewModel.SourceSelector.SourceFilter.CommandReset.Execute(e.Parameter); }
        
        /// <summary>
        /// With no model, CanExecute stays false; otherwise the reset command's own rule decides.
        /// </summary>
        private void CanClearFilter(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.SourceSelector.SourceFilter.CommandReset.CanExecute(e.Parameter);
        }

		#endregion

		#region basic command handling

		/// <summary>
		/// The null-conditional skips the call when there is no model; New has no CanExecute
		/// handler, so it is always enabled.
		/// </summary>
		private void ActionNew(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandNew.Execute(e.Parameter); }

        private void ActionOpen(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandOpen.Execute(e.Parameter); }

        /// <summary>
        /// Closes the current document, then closes any other main windows left without a document.
        /// </summary>
        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
				return;
            // This must run before CloseEmptyWindows, which skips this window and looks only at
            // the other main windows.
            ViewModel.CommandClose.Execute(e.Parameter);
            CloseEmptyWindows();
        }

        /// <summary>
        /// The same model command decides both enabling and execution, so the two cannot disagree.
        /// </summary>
        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandClose.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Ignores e.Parameter and always opens the source panel on its Filter page, so Find takes
        /// the user to the filter.
        /// </summary>
        private void ActionFind(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
				return;
            ViewModel.CommandShowSourcePanel.Execute(SourcePage.Filter);
        }

        /// <summary>
        /// Checks against the same fixed SourcePage.Filter argument that ActionFind passes.
        /// </summary>
        private void CanFind(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowSourcePanel.CanExecute(SourcePage.Filter);
        }

		/// <summary>
		/// Adding a tag goes through the command that also shows the link panel.
		/// </summary>
		private void ActionAddTagNew(object sender, ExecutedRoutedEventArgs e) { ViewModel.CommandAddTagShowLinkPanel.Execute(e.Parameter); }
        
        /// <summary>
        /// Enabled state is taken entirely from the model command.
        /// </summary>
        private void CanAddTagNew(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = ViewModel.CommandAddTagShowLinkPanel.CanExecute(e.Parameter); }

        #endregion

        #region Check

        #region CheckLinks

        /// <summary>
        /// Starts the link check through the model command.
        /// </summary>
        private void ActionCheckLinks(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandCheckLinks.Execute(e.Parameter); }

        /// <summary>
        /// With no model, CanExecute stays false, so the check cannot start.
        /// </summary>
        private void CanCheckLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandCheckLinks.CanExecute(e.Parameter);
        }

        #endregion

        #region FetchIcons

        /// <summary>
        /// Starts fetching icons through the model command.
        /// </summary>
        private void ActionFetchIcons(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandFetchIcons.Execute(e.Parameter); }
        
        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanFetchIcons(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandFetchIcons.CanExecute(e.Parameter);
        }

        #endregion

        #region AutoFileLinks
        
        /// <summary>
        /// Starts automatic filing of links through the model command.
        /// </summary>
        private void ActionAutoFileLinks(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandAutoFileLinks.Execute(e.Parameter); }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanAutoFileLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandAutoFileLinks.CanExecute(e.Parameter);
        }

        #endregion

        #region DeleteAll

        /// <summary>
        /// Executes the model's delete-all command with the routed parameter.
        /// </summary>
        private void ActionDeleteAll(object sender, ExecutedRoutedEventArgs e) { ViewModel.CommandDeleteAll.Execute(e.Parameter); }

        /// <summary>
        /// The model command's CanExecute alone decides whether delete-all is enabled.
        /// </summary>
        private void CanDeleteAll(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandDeleteAll.CanExecute(e.Parameter);
        }

        #endregion

        #endregion
        #region Show

        #region Panels

        /// <summary>
        /// The parameter chooses the page to show, as ActionFind does with SourcePage.Filter.
        /// </summary>
        private void ActionShowSourcePanel(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowSourcePanel.Execute(e.Parameter); }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowSourcePanel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowSourcePanel.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Shows the utility panel, passing the routed parameter.
        /// </summary>
        private void ActionShowUtilityPanel(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowUtilityPanel.Execute(e.Parameter); }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanActionShowUtilityPanel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowUtilityPanel.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Shows the link panel, passing the routed parameter.
        /// </summary>
        private void ActionShowLinkPanel(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowLinkPanel.Execute(e.Parameter); }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowLinkPanel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowLinkPanel.CanExecute(e.Parameter);
        }

		#endregion

        #region Navigation

        /// <summary>
        /// The routed parameter is handed to the model command unchanged.
        /// </summary>
        private void ActionNavigateToFolder(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandNavigateToFolder.Execute(e.Parameter); }
        
        /// <summary>
        /// The model command decides, per parameter, whether navigation to a folder is possible.
        /// </summary>
        private void CanNavigateToFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandNavigateToFolder.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Navigation to a tag is forwarded with its parameter.
        /// </summary>
        private void ActionNavigateToTag(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandNavigateToTag.Execute(e.Parameter); }

        /// <summary>
        /// The model command decides, per parameter, whether navigation to a tag is possible.
        /// </summary>
        private void CanNavigateToTag(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandNavigateToTag.CanExecute(e.Parameter);
        }

        #endregion

        #region Edit

        /// <summary>
        /// Opens the auto-file editing view through the model.
        /// </summary>
        private void ActionShowEditAutoFile(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowEditAutoFile.Execute(e.Parameter); }
        
        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowEditAutoFile(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowEditAutoFile.CanExecute(e.Parameter);
        }

        #endregion

        #region Export

        /// <summary>
        /// Opens the external export view through the model.
        /// </summary>
        private void ActionShowExportExternal(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowExportExternal.Execute(e.Parameter); }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowExportExternal(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowExportExternal.CanExecute(e.Parameter);
        }

        #endregion

        #region Import

        /// <summary>
        /// Each import command below opens its own view through a matching model command, and each
        /// has its own Can handler.
        /// </summary>
        private void ActionShowImportExchange(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowImportExchange.Execute(e.Parameter); }
        
        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowImportExchange(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowImportExchange.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Opens the external import view through the model.
        /// </summary>
        private void ActionShowImportExternal(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowImportExternal.Execute(e.Parameter); }
        
        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowImportExternal(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowImportExternal.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Opens the text import view through the model.
        /// </summary>
        private void ActionShowImportText(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowImportText.Execute(e.Parameter); }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowImportText(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowImportText.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Opens the site import view through the model.
        /// </summary>
        private void ActionShowImportSite(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowImportSite.Execute(e.Parameter); }
        
        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowImportSite(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowImportSite.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Opens the tag import view through the model.
        /// </summary>
        private void ActionShowImportTags(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowImportTags.Execute(e.Parameter); }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowImportTags(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowImportTags.CanExecute(e.Parameter);
        }

        #endregion

        #region Options

        /// <summary>
        /// The same model command also runs when a MsgShowOptions message arrives through
        /// Handler_MsgShowOptions.
        /// </summary>
        private void ActionShowOptions(object sender, ExecutedRoutedEventArgs e) { ViewModel?.CommandShowOptions.Execute(e.Parameter); }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanShowOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandShowOptions.CanExecute(e.Parameter);
        }

		#endregion

		#region Help

		#region About

		/// <summary>
		/// About has no CanExecute handler, so it stays enabled even before a model is attached;
		/// the early return covers that case.
		/// </summary>
		private void ActionAbout(object sender, ExecutedRoutedEventArgs e) 
		{ 
			if (ViewModel == null)
				return;
			ViewModel?.CommandAbout.Execute(e.Parameter); 
        }

		#endregion

        #endregion

        #region Manage

        #region CheckLicense

        /// <summary>
        /// Runs the license check through the model command.
        /// </summary>
        private void ActionCheckLicense(object sender, ExecutedRoutedEventArgs e) 
		{
			if (ViewModel == null)
				return;
			ViewModel?.CommandCheckLicense.Execute(e.Parameter); 
        }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanCheckLicense(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandCheckLicense.CanExecute(e.Parameter);
        }

        #endregion

        #region CheckVersion

        /// <summary>
        /// Bound without a CanExecute handler, so the command is always enabled and depends only on
        /// this null guard.
        /// </summary>
        private void ActionCheckVersion(object sender, ExecutedRoutedEventArgs e) 
		{
			if (ViewModel == null)
				return;
			ViewModel?.CommandCheckVersion.Execute(e.Parameter); 
        }

        #endregion

        #region CheckNetwork

        /// <summary>
        /// Runs the network check through the model command.
        /// </summary>
        private void ActionCheckNetwork(object sender, ExecutedRoutedEventArgs e) 
		{
			if (ViewModel == null)
				return;
			ViewModel?.CommandCheckNetwork.Execute(e.Parameter); 
        }

        /// <summary>
        /// Disabled while no model is attached.
        /// </summary>
        private void CanCheckNetwork(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
                return;
            e.CanExecute = ViewModel.CommandCheckNetwork.CanExecute(e.Parameter);
        }

        #endregion

        #region Install

        /// <summary>
        /// Always enabled; does nothing until a model is attached.
        /// </summary>
        private void ActionManageLicenses(object sender, ExecutedRoutedEventArgs e) 
		{
			if (ViewModel == null)
				return;
			ViewModel?.CommandManageLicenses.Execute(e.Parameter); 
        }

        #endregion

        #endregion

        #region Exit

        /// <summary>
        /// Shuts down the whole application, not just this window, and does not go through the
        /// model.
        /// </summary>
        private void ActionExit(object sender, ExecutedRoutedEventArgs e) { Application.Current.Shutdown(); }
        
        #endregion
        #endregion
        #endregion

        #region private methods

        /// <summary>
        /// Runs once the window is loaded, by which time DataContext must hold the model, because
        /// ViewModel is read without a null check.
        /// </summary>
        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
			// Reads from the same "Position" settings path that WindowView_Closed writes to, with
			// 1600 and 1000 passed as size arguments.
			new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 1600, 1000);
			// the ribbon's tab follows the model's: attached once the window has its model, which the behaviour reads
			RibbonCurrentTabProperty.SetSyncCurrentTabIndex(mainRibbon, true);
		}

		// documents dropped on the window (not taken by a panel) are opened by the model
		private void WindowMain_DragOver(object sender, DragEventArgs e)
		{
			// The model decides the allowed effect; setting Handled stops the event from bubbling
			// further.
			e.Effects = DragListBox.DropEffects(ViewModel, null, e);
			// Handled stops the drag-over from bubbling past the window.
			e.Handled = true;
		}

		/// <summary>
		/// Repeats the DragOver test so data is passed to the model only when the same check still
		/// allows it.
		/// </summary>
		private void WindowMain_Drop(object sender, DragEventArgs e)
		{
			if (DragListBox.DropEffects(ViewModel, null, e) != DragDropEffects.None)
			{
				((IDropable)ViewModel).DropData(e.Data, null);
			}
			// Marked handled even when the drop was refused, so no outer handler sees it.
			e.Handled = true;
		}

		/// <summary>
		/// Preview event, so it fires for a double-click anywhere in the window before child
		/// controls see it; Handled is not set, so they still receive it.
		/// </summary>
		private void WindowMain_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Only Ctrl plus double-click acts: the window goes to 1000 by 800 and the model
			// resets its panel widths.
			if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
			{
				WindowHelper.SetToDemoSize(this, 1000, 800);
				ViewModel?.ResetPanelWidths();
			}
		}
		/// <summary>
		/// ConfirmClose returning false sets Cancel and keeps the window open.
		/// </summary>
		private void WindowView_Closing(object sender, CancelEventArgs e) { e.Cancel = !ViewModel.ConfirmClose(); }

		/// <summary>
		/// Runs after the close was confirmed; it saves the position first, while the model and its
		/// settings are still reachable.
		/// </summary>
		private void WindowView_Closed(object sender, EventArgs e)
		{
			new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);

			// Drops the command bindings and detaches the four handlers the constructor attached.
			CommandBindings.Clear();
			Loaded -= WindowMain_Loaded;
			PreviewMouseDoubleClick -= WindowMain_PreviewMouseDoubleClick;
			Closing -= WindowView_Closing;
			Closed -= WindowView_Closed;
		}

		/// <summary>
		/// Closes the ribbon's application menu once a recent-file entry is clicked.
		/// </summary>
		private void RecentFileButton_OnClick(object sender, RoutedEventArgs e)
        {
            applicationMenu.IsDropDownOpen = false;
        }

        /// <summary>
        /// Asks the model to show the background activity popup.
        /// </summary>
        private void buttonBackgroundActivity_Click(object sender, RoutedEventArgs e)
        {
			ViewModel?.ShowBackgroundActivityPopup(true);
		}

		/// <summary>
		/// Closes every other WindowMain whose model has no document; a window whose model is null
		/// also counts as empty, since null == true is false.
		/// </summary>
		private void CloseEmptyWindows()
		{
			foreach (var window in Application.Current.Windows)
			{
                if (window is not WindowMain mainWindow)
					continue;
				if (mainWindow == this)
					continue;
				if (mainWindow.ViewModel?.HaveDocument == true)
					continue;
				mainWindow.Close();
			}
		}

        /// <summary>
        /// Runs the options command with the message object as its parameter and returns true
        /// whether or not a model or command was present.
        /// </summary>
        private bool Handler_MsgShowOptions(object sender, MsgShowOptions showOptions)
        {
            ViewModel?.CommandShowOptions?.Execute(showOptions);
            return true;
        }

        /// <summary>
        /// Offsets are relative to the target's top-left corner, with a 10 unit margin. WPF tries
        /// the returned placements in array order and uses the first that fits on screen, so
        /// top-left is preferred and bottom-right is the last resort.
        /// </summary>
        private CustomPopupPlacement[] GetPopupPlacementBackgroundActivity(Size popupSize, Size targetSize, Point offset)
        {
			// Right-hand placements line the popup's right edge up 10 units inside the target's
			// right edge. With a 200x30 target and a 300x100 popup this gives (-110, 40) below the
			// target.
			var placementBottomRight = new CustomPopupPlacement(
				new Point(
					targetSize.Width - popupSize.Width - 10,
					targetSize.Height + 10),
				PopupPrimaryAxis.Vertical);

			// Above the target: with a 100-high popup the y offset is -110, so its bottom edge
			// sits 10 units above the target.
			var placementTopRight = new CustomPopupPlacement(
				new Point(
					targetSize.Width - popupSize.Width - 10,
					-popupSize.Height - 10),
				PopupPrimaryAxis.Horizontal);

			// Left-hand placements start 10 units in from the target's left edge. Below the
			// target: y is the target height plus 10, for example 40 for a 30-high target.
			var placementBottomLeft = new CustomPopupPlacement(
				new Point(
					10,
					targetSize.Height + 10),
				PopupPrimaryAxis.Vertical);

			// Above the target on the left, at the same -popupHeight - 10 offset as the top-right
			// candidate.
			var placementTopLeft = new CustomPopupPlacement(
				new Point(
					10,
					-popupSize.Height - 10),
				PopupPrimaryAxis.Horizontal);

			// This order sets the preference: top-left, bottom-left, top-right, bottom-right.
			return new CustomPopupPlacement[] { placementTopLeft, placementBottomLeft, placementTopRight, placementBottomRight };
		}

		#endregion
	}
}
