/*
 * Seeds a new document with starter content: six coloured tags, an "Example Folders" tree, a
 * "Software" folder of product links, and an "Applications" tag on the same links. Execute does
 * all of this inside one large-update scope. A TreeNavigator builds the folders, using the
 * CreateFolder callback to make each folder record. Link views are created from the hard-coded URL
 * arrays and added through view updaters for a folder or a tag. The result is set only after the
 * storage scopes have closed.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System;
using VelriTro.Storage.Contract.Interface.Storage;
using VelriTro.Storage.Contract.Interface.Storage.ListView;
using VelriTro.Storage.Contract.Model.Composite;
using VelriTro.Storage.Contract.Model.Storage;
using VelriTro.Engine.Actions.Update.Links;
using VelriTro.Engine.Collections;
using VelriTro.Storage.Contract.Structure;
using WelmeLio.Core.Data.Model.Structure.Extras;
using System.Windows.Media;
using VelriTro.Engine.Shared;
using VelriTro.Storage.Contract.Common;

namespace VelriTro.Engine.Actions.Update.NewDocument
{
    class NewDocumentVALMEMEXAction : IAsynAction<NewDocumentVALMEMEXParams, NewDocumentVALMEMEXResult>
    {
        // ####################################################################
        public void Initialise(Monitor<NewDocumentVALMEMEXParams, NewDocumentVALMEMEXResult> monitor)
        {
        }

        // ####################################################################
        public void Execute(Monitor<NewDocumentVALMEMEXParams, NewDocumentVALMEMEXResult> monitor)
        {
            using (var storage = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (storage.EnterLargeLinkUpdate())
                {
                    // Sets the status text shown while the seeding runs.
                    monitor.Initialise("Creating VALMEMEX links");

                    // ################
                    string[] URLOthers = new string[]
                    {
            "https://www.welmelio.example",
            "https://www.welmelio.example/Products",
            "https://www.welmelio.example/Products/GarridorVelriTro",
            "https://www.welmelio.example/Products/GarridorVelriTro/Information"
                    };

                    // ################
                    string[] URLProducts = new string[]
                                        {
            "https://www.welmelio.example/Products/GarridorEditor",
            "https://www.welmelio.example/Products/GarridorDataGear",
            "https://www.welmelio.example/Products/GarridorDataEdit",
            "https://www.welmelio.example/Products/GarridorDataStream",
            "https://www.welmelio.example/Products/GarridorVelriTro",
            "https://www.welmelio.example/Products/GarridorRenamer",
            "https://www.welmelio.example/Products/GarridorHTMLCleaner",
                                        };

                    // ################
                    TreeNavigator<Guid, Storage.Contract.Model.Storage.Folder> treeNavigator = new TreeNavigator<Guid, Storage.Contract.Model.Storage.Folder>(storage.FolderStorage, Storage.Contract.Model.Storage.Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);

                    // Colours are stored as ints through DisplayColor.ColorToInt, so the tag
                    // records hold no WPF Color values.
                    storage.TagStorage.AddItem(Storage.Contract.Model.Storage.Tag.Create("Reading List", DisplayColor.ColorToInt(Colors.Brown)));
                    storage.TagStorage.AddItem(Storage.Contract.Model.Storage.Tag.Create("Favorite", DisplayColor.ColorToInt(Colors.DarkGreen)));
                    storage.TagStorage.AddItem(Storage.Contract.Model.Storage.Tag.Create("Reference", DisplayColor.ColorToInt(Colors.BurlyWood)));
                    storage.TagStorage.AddItem(Storage.Contract.Model.Storage.Tag.Create("Blog", DisplayColor.ColorToInt(Colors.BlueViolet)));
                    storage.TagStorage.AddItem(Storage.Contract.Model.Storage.Tag.Create("Personal", DisplayColor.ColorToInt(Colors.PaleVioletRed)));
                    storage.TagStorage.AddItem(Storage.Contract.Model.Storage.Tag.Create("Professional", DisplayColor.ColorToInt(Colors.Gainsboro)));

                    // ################
                    {
                        // These calls run only for their effect on the folder tree; their return
                        // values are not used.
                        treeNavigator.MoveTo(@"Example Folders\Administration\Bank");
                        treeNavigator.MoveTo(@"Example Folders\Administration\Insurance");
                        treeNavigator.MoveTo(@"Example Folders\Administration\Tax");

                        treeNavigator.MoveTo(@"Example Folders\Entertainment");
                        treeNavigator.MoveTo(@"Example Folders\Entertainment\Books");
                        treeNavigator.MoveTo(@"Example Folders\Entertainment\Cinema");
                        treeNavigator.MoveTo(@"Example Folders\Entertainment\Music");

                        treeNavigator.MoveTo(@"Example Folders\Food");
                        treeNavigator.MoveTo(@"Example Folders\Food\Recipes");
                        treeNavigator.MoveTo(@"Example Folders\Food\Restaurants");

                        treeNavigator.MoveTo(@"Example Folders\News");

                        treeNavigator.MoveTo(@"Example Folders\Places To See\Cities");
                        treeNavigator.MoveTo(@"Example Folders\Places To See\Museums");
                        treeNavigator.MoveTo(@"Example Folders\Places To See\Vacation");

                        treeNavigator.MoveTo(@"Example Folders\Shopping");

                        LinkViewCollection linkViewCollection = new LinkViewCollection();
                        // Each URL string in the array becomes one LinkView in the collection.
                        linkViewCollection.Add(URLOthers);

                        // ################
                        ILinkViewUpdate linkViewUpdate = storage.CreateLinkViewUpdateFolder(treeNavigator.MoveTo(string.Empty));
                        // The folder updater comes from MoveTo with an empty path, so these links
                        // go to the folder that path resolves to, not to any example folder.
                        foreach (LinkView view in linkViewCollection)
                        {
                            linkViewUpdate.AddItem(view);
                        }
                    }

                    // ################
                    {
                        // Update Folder
                        LinkViewCollection linkViewCollection = new LinkViewCollection();
                        // The product URLs get their own collection for the folder update below.
                        linkViewCollection.Add(URLProducts);

                        // ################
                        treeNavigator.MoveTo(@"Software\WelmeLio Software");
                        // Location is the folder reached by the MoveTo just before, so the
                        // products land in "Software\WelmeLio Software".
                        ILinkViewUpdate linkViewUpdate = storage.CreateLinkViewUpdateFolder(treeNavigator.Location);
                        foreach (LinkView view in linkViewCollection)
                        {
                            linkViewUpdate.AddItem(view);
                        }

                        // ################
                        var tag = storage.TagStorage.AddItem(Storage.Contract.Model.Storage.Tag.Create("Applications", DisplayColor.ColorToInt(Colors.Gold)));
                        // The product links are added a second time through a tag updater for the
                        // new "Applications" tag, so each page is both in the folder and tagged.
                        linkViewUpdate = storage.CreateLinkViewUpdateTags(new Storage.Contract.Model.Storage.Tag[] { tag });
                        // A fresh collection is built from the same URLs for the tag pass.
                        linkViewCollection = new LinkViewCollection();
                        linkViewCollection.Add(URLProducts);
                        foreach (LinkView view in linkViewCollection)
                        {
                            linkViewUpdate.AddItem(view);
                        }
                    }

                    // ################
                    monitor.SetMessageTemplate("Processed");
                }
            }
            // Set after both using blocks close, so the result appears only once the storage and
            // large-update scopes are released.
            monitor.Result = new NewDocumentVALMEMEXResult() { Message = "Initialization complete" };
            monitor.SetMessageTemplate("Initialization complete");
        }

        // ####################################################################
        public void Abandon()
        {
        }

        // ####################################################################
        private static Storage.Contract.Model.Storage.Folder CreateFolder(TreeNavigator<Guid, Storage.Contract.Model.Storage.Folder> treeNavigator, string strName)
        {
            // The new folder's parent is the navigator's current Location, and its Depth is copied
            // from the navigator's depth.
            var folder = Storage.Contract.Model.Storage.Folder.Create(treeNavigator.Location.ID, strName);
            folder.Depth = treeNavigator.Depth;
            return folder;
        }
    }
}
