/*
 * Backs the start page panel with the recent-files list and two commands: one removes an entry
 * from that list, the other turns a link code into a link and asks the application to open it by
 * sending a message through the mediator. The recent-files collection is fetched from the resource
 * service on first read and then kept in a field, so later deletions act on that same collection
 * object. The refresh and link-ID interface members do nothing: they report no elements and a zero
 * frequency, StartRefresh is empty, and the ID list is null.
 */
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Common;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Collections.Generic;
using VelriTro.Engine.Constant;
using VelriTro.Storage.Contract.Constant;
using VelriTro.WPFGUI.Constant;
using VelriTro.WPFGUI.Contract;
using VelriTro.WPFGUI.Interfaces;
using VelriTro.WPFGUI.WindowView.Shared;
using VelriTro.WPFGUI.WindowView.Main.Interface;

namespace VelriTro.WPFGUI.WindowView.Main.PanelMain
{
    public class CenterStartPageModel : BaseComponentViewModel, ICenterPanel, IRefreshableLinks
    {
        #region -	Constructors	  -

        public CenterStartPageModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
        {
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        #endregion
        #region -	Events  		  -

        public event EventHandler LinksIDsChanged;

        #endregion
        #region -	Private Fields	  -

        private MRUFileCollection _mruFiles;
        private RelayCommand _rcNavigateExternal;
        private RelayCommand _relayCmdDelete;
        /// <summary>
        /// Starts as an empty string rather than null, so bindings read an empty filter before
        /// anything is typed.
        /// </summary>
        private String _strFilter = String.Empty;

        #endregion
        #region -	Properties	      -
        #region - Primary -

        public String Filter
        {
            get { return _strFilter; }
            set { SetAndNotify(ref _strFilter, value); }
        }

        public MRUFileCollection MRUFiles
        {
            get {
                // The service is located only on the first read; if it hands back null, the lookup
                // is repeated on the next read.
                if (_mruFiles == null)
                {
                    IVelriTroResourceService velriTroResourceService = ZoneApplication.Current.Services.Locate<IVelriTroResourceService>();

                    _mruFiles = velriTroResourceService.MRUFiles;
                }

                return _mruFiles;
            }
        }

        #endregion
        #region - Command  -

        public RelayCommand CommandDelete
        {
            // Built on first access and reused, so every binding shares one command instance and
            // one can-execute test.
            get { return _relayCmdDelete ?? (_relayCmdDelete = new RelayCommand(ActionDelete, ActionCanDelete)); }
        }
        public RelayCommand CommandNavigateExternal
        {
            get { return _rcNavigateExternal ?? (_rcNavigateExternal = new RelayCommand(ActionNavigateExternal, CanNavigateExternal)); }
        }

        #endregion
        #endregion

        #region -	Private Methods	  -

        /// <summary>
        /// Deletes the recent file from the MRU shortcuts
        /// </summary>
        /// <param name="objParams">The object params.</param>
        private void ActionDelete(Object objParams)
        {
            // Anything that is not an MRUEntry, null included, is ignored, so a stray parameter
            // removes nothing.
            MRUEntry mru = objParams as MRUEntry;

            if (mru != null)
            {
                MRUFiles.Remove(mru);
            }
        }

        /// <summary>
        /// Determines whether this instance can action delete the specified object param.
        /// </summary>
        /// <param name="objParam">The object param.</param>
        /// <returns>
        ///   <c>true</c> if this instance can action delete the specified object param; otherwise, <c>false</c>.
        /// </returns>
        private Boolean ActionCanDelete(Object objParam)
        {
            // Uses the same type test as ActionDelete, so the command is enabled only when a
            // delete would actually remove something.
            return objParam is MRUEntry;
        }

        /// <summary>
        /// Actions the open internet.
        /// </summary>
        /// <param name="objParams">The object params.</param>
        private void ActionNavigateExternal(Object objParams)
        {
            // A parameter that is not a string becomes null here and is still passed to the
            // translation.
            String strCode = objParams as string;
            String strLink = AppLicenses.TranslateLinkCode(strCode);

            // Nothing is sent when the code has no translation, that is, when the result is null
            // or empty.
            if (!String.IsNullOrEmpty(strLink))
            {
                ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(strLink));
            }
        }

        /// <summary>
        /// Determines whether this instance [can action open internet] the specified object params.
        /// </summary>
        /// <param name="objParams">The object params.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can action open internet] the specified object params; otherwise, <c>false</c>.
        /// </returns>
        private Boolean CanNavigateExternal(Object objParams)
        {
            // Enabled only when both the product and its primary license exist; a missing product
            // short-circuits before the license is read.
            if (AppProduct == null)
            {
                return false;
            }

            return AppLicenses.PrimaryLicense != null;
        }


        #endregion

        #region - Interface Implementations
        #region -	IRefreshable	-

        void IRefreshable.StartRefresh(DisplayElements displayElements)
        { }

        DisplayElements IRefreshable.Elements
        {
            get { return DisplayElements.NONE; }
        }
        int IRefreshable.Frequency
        {
            get { return 0; }
        }

        #endregion
        #region -	IRefreshableLinkIDs		-

        IEnumerable<Int64> IRefreshableLinks.GetLinkIDs()
        {
            // Returns null rather than an empty sequence, so callers must handle null.
            return null;
        }

        #endregion
        #endregion
    }
}
