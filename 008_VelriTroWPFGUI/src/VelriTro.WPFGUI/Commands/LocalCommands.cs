/*
 * Declares one shared set of routed UI commands that menus, buttons and bindings refer to by
 * static field. Each command is a RoutedUICommand built from a display text, a name, LocalCommands
 * as owner type and an input gesture collection. Only EditItem and DeleteItem carry gestures;
 * every other command starts with an empty collection. The commands hold no logic of their own:
 * WPF routes each one upward from its source element, and whichever element on that route has a
 * CommandBinding for it supplies the Execute and CanExecute handlers. All fields are created
 * together when the type is first touched.
 */
using System.Windows.Input;

namespace VelriTro.WPFGUI.Commands {
    /// <summary>
    /// Used only through its static fields and as the owner type handed to each command; it
    /// declares no instance members.
    /// </summary>
    public class LocalCommands {

        // {Frame.Content Window Verbs}
        public static RoutedUICommand MessageBarClose = new RoutedUICommand("Close Current Message", "Message Bar: Close", typeof(LocalCommands));

        /// <summary>
        /// The first constructor argument becomes the command's Text, which a MenuItem shows as its
        /// header when none is set, and the second becomes its Name. Here Text is the
        /// identifier-style string and Name is the spaced phrase, and that pattern runs through the
        /// declarations below. The empty braces mean no keyboard shortcut; adding a KeyGesture
        /// inside them gives one.
        /// </summary>
        public static RoutedUICommand ShowSourcePanel = new RoutedUICommand("ShowSourcePanel", "Shown Source Panel", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowLinkPanel = new RoutedUICommand("ShowLinkPanel", "Shown Link Panel", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowUtilityPanel = new RoutedUICommand("ShowUtilityPanel", "Show Utility Panel", typeof(LocalCommands), new InputGestureCollection() {
        });

        /// <summary>
        /// Navigation and filter commands, declared without any gesture of their own.
        /// </summary>
        public static RoutedUICommand NavigateToFolder = new RoutedUICommand("NavigateToFolder", "Navigate To Folder", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand NavigateToTag = new RoutedUICommand("NavigateToTag", "Navigate To Tag", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ClearFilter = new RoutedUICommand("ClearFilter", "Clear Filter", typeof(LocalCommands), new InputGestureCollection() {
        });

        /// <summary>
        /// Folder commands for adding, moving, copying, merging and tidying folders, plus three
        /// that act on the active folder. None has a gesture, so their behaviour and availability
        /// come entirely from CommandBindings.
        /// </summary>
        public static RoutedUICommand AddFolder = new RoutedUICommand("AddFolder", "Add Folder", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MoveFolderToParent = new RoutedUICommand("MoveFolderToParent", "Move Folder To Parent", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand CopyFolderToFolder = new RoutedUICommand("CopyFolderToFolder", "Copy Folder To Folder", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MoveFolderToFolder = new RoutedUICommand("MoveFolderToFolder", "Move Folder To Folder", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MergeFoldersChildren = new RoutedUICommand("MergeFoldersChildren", "Merge Folders Children", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MergeFolderIntoParent = new RoutedUICommand("MergeFolderIntoParent", "Merge Folder Into Parent", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MergeFolderToFolder = new RoutedUICommand("MergeFolderToFolder", "Merge Folder To Folder", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand RemoveEmptyFolders = new RoutedUICommand("RemoveEmptyFolders", "Remove Empty Folders", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand RemoveDuplicateFolders = new RoutedUICommand("RemoveDuplicateFolders", "Remove Duplicate Folders", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand FolderActiveEdit = new RoutedUICommand("FolderActiveEdit", "Edit Folder Active", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand FolderActiveRemove = new RoutedUICommand("FolderActiveRemove", "Remove Folder Active", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand FolderActiveRefresh = new RoutedUICommand("FolderActiveRefresh", "Refresh Folder Active", typeof(LocalCommands), new InputGestureCollection() {
        });

        public static RoutedUICommand AddLink = new RoutedUICommand("AddLink", "Show Link Panel", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MakeLinkSiteLink = new RoutedUICommand("MakeLinkSiteLink", "Make Link Site Link", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand AddLinkSiteLink = new RoutedUICommand("AddLinkSiteLink", "Add Link Site Link", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MakeLinkOnlineLink = new RoutedUICommand("MakeLinkOnlineLink", "Make Link Online Link", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand AddLinkOnlineLink = new RoutedUICommand("AddLinkOnlineLink", "Add Link Online Link", typeof(LocalCommands), new InputGestureCollection() {
        });
        /// <summary>
        /// These two location commands differ only by the Meta prefix in both Text and Name, which
        /// keeps their Name values distinct.
        /// </summary>
        public static RoutedUICommand MakeLinkActiveLocation = new RoutedUICommand("MakeLinkActiveLocation", "Make Link Active Location", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MakeLinkMetaActiveLocation = new RoutedUICommand("MakeLinkMetaActiveLocation", "Make Link Meta Active Location", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand AddLinksToFolder = new RoutedUICommand("AddLinksToFolder", "Add Links To Folder", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MoveLinksToFolder = new RoutedUICommand("MoveLinksToFolder", "Move Links To Folder", typeof(LocalCommands), new InputGestureCollection() {
        });


        /// <summary>
        /// Tag commands; like the folder group, they carry no gestures.
        /// </summary>
        public static RoutedUICommand AddTag = new RoutedUICommand("AddTag", "Add Tag", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MergeTags = new RoutedUICommand("MergeTags", "Merge Tags", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand RemoveEmptyTags = new RoutedUICommand("RemoveEmptyTags", "Remove Empty Tags", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand RemoveDuplicateTags = new RoutedUICommand("RemoveDuplicateTags", "Remove Duplicate Tags", typeof(LocalCommands), new InputGestureCollection() {
        });


        /// <summary>
        /// Ctrl+E sits in the command's own InputGestures, so WPF runs EditItem for that key
        /// whenever the focused element or one of its ancestors has a CommandBinding for it. No
        /// separate KeyBinding is needed.
        /// </summary>
        public static RoutedUICommand EditItem = new RoutedUICommand("EditItem", "Edit Item", typeof(LocalCommands), new InputGestureCollection() {           
            new KeyGesture(Key.E, ModifierKeys.Control) 
        });
        /// <summary>
        /// The unmodified Delete key is matched the same way, so pressing Delete anywhere under an
        /// element that binds DeleteItem runs this command.
        /// </summary>
        public static RoutedUICommand DeleteItem = new RoutedUICommand("DeleteItem", "Delete Item", typeof(LocalCommands), new InputGestureCollection() {
            new KeyGesture(Key.Delete)
        });
        /// <summary>
        /// DeleteAll and DeleteContent have no gestures, unlike DeleteItem, so these broader
        /// deletions need an explicit control or binding to trigger them.
        /// </summary>
        public static RoutedUICommand DeleteAll = new RoutedUICommand("DeleteAll", "Delete All", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand DeleteContent = new RoutedUICommand("DeleteContent", "Delete Content", typeof(LocalCommands), new InputGestureCollection() {
        });

        /// <summary>
        /// Quick-links commands come as add/move pairs for links and copy/move pairs for a
        /// location; the landing-zone group below mirrors the same four.
        /// </summary>
        public static RoutedUICommand AddLinksToQuickLinks = new RoutedUICommand("AddLinksToQuickLinks", "Add Links To Quick Links", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MoveLinksToQuickLinks = new RoutedUICommand("MoveLinksToQuickLinks", "Move Links To Quick Links", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand CopyLocationToQuickLinks = new RoutedUICommand("CopyLocationToQuickLinks", "Copy Location To Quick Links", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MoveLocationToQuickLinks = new RoutedUICommand("MoveLocationToQuickLinks", "Move Location To Quick Links", typeof(LocalCommands), new InputGestureCollection() {
        });

        public static RoutedUICommand AddLinksToLandingZone = new RoutedUICommand("AddLinksToLandingZone", "Add Links To Landing Zone", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MoveLinksToLandingZone = new RoutedUICommand("MoveLinksToLandingZone", "Move Links To Landing Zone", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand CopyLocationToLandingZone = new RoutedUICommand("CopyLocationToLandingZone", "Copy Location To Landing Zone", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand MoveLocationToLandingZone = new RoutedUICommand("MoveLocationToLandingZone", "Move Location To Landing Zone", typeof(LocalCommands), new InputGestureCollection() {
        });

        /// <summary>
        /// Commands named for starting link checks, icon fetches and automatic filing. They are
        /// followed by ones that show the filing editor and the import and export screens.
        /// </summary>
        public static RoutedUICommand StartCheckLinks = new RoutedUICommand("StartCheckLinks", "Start Check Links", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand StartFetchIcons = new RoutedUICommand("StartFetchIcons", "Start Fetch Icons", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand StartAutoFileLinks = new RoutedUICommand("StartAutoFileLinks", "Start Auto File Links", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowEditAutoFile = new RoutedUICommand("ShowEditAutoFile", "Show Edit Automatic Filing", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowImportExchange = new RoutedUICommand("ShowImportExchange", "Show Exchange Import", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowImportExternal = new RoutedUICommand("ShowImportExternal", "Show External Import", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowImportText = new RoutedUICommand("ShowImportText", "Show Text Import", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowImportSite = new RoutedUICommand("ShowImportSite", "Show Site Import", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowImportTags = new RoutedUICommand("ShowImportTags", "Show Tags Import", typeof(LocalCommands), new InputGestureCollection() {
        });
        public static RoutedUICommand ShowExportExternal = new RoutedUICommand("ShowExportExternal", "Show External Export", typeof(LocalCommands), new InputGestureCollection() {
        });
        // {/Frame.Content Window Verbs}
    }
}
