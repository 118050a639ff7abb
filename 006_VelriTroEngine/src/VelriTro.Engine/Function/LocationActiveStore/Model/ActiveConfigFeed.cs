/*
 * Feed-type active config holding a title and description whose edits are counted through the base
 * change notification. Setting a path turns it into a Url with "http" as the default scheme and
 * raises a change for LinkUrl. Clone copies title and description on top of the base copy.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.WEB.Location;
using VelriTro.Storage.Contract.Constant;
namespace VelriTro.Engine.Function.LocationActiveStore.Model
{
    public class ActiveConfigFeed : ActiveConfigBase
    {
        private string _feedTitle;
        private string _feedDescription;
        /// <summary>
        /// Set only in OnPathChange, so it stays null until a path has been applied.
        /// </summary>
        private Url _feedLinkUrl;

        public ActiveConfigFeed()
        {
            _feedTitle = string.Empty;
            _feedDescription = string.Empty;
        }

        private ActiveConfigFeed(ActiveConfigFeed ruleSetCopy)
            : base(ruleSetCopy)
        {
            _feedTitle = ruleSetCopy._feedTitle;
            _feedDescription = ruleSetCopy._feedDescription;
        }

        [XmlIgnore]
        public override ActiveLocationType Type
        {
            get { return ActiveLocationType.Feed; }
        }

        [XmlIgnore]
        public Url LinkUrl => _feedLinkUrl;

        public string Title
        {
            get { return _feedTitle; }
            set { SetAndNotifyChanging(ref _feedTitle, value, NotifyChange); }
        }

        public string Description
        {
            get { return _feedDescription; }
            set { SetAndNotifyChanging(ref _feedDescription, value, NotifyChange); }
        }

        #region Base Functions

        public override bool CanExecute()
        {
            return base.CanExecute();
        }

        /// <summary>
        /// Returns the Url's string form rather than the raw input, so the caller receives the
        /// normalised text, including the default scheme.
        /// </summary>
        public override string OnPathChange(string path)
        {
            _feedLinkUrl = new Url(path, "http");

            RaisePropertyChanged(nameof(LinkUrl));

            return _feedLinkUrl.ToString();
        }

        /// <summary>
        /// The copy constructor is private, so copies can only be made through Clone.
        /// </summary>
        public override ActiveConfigBase Clone()
        {
            return new ActiveConfigFeed(this);
        }

        #endregion
    }

}
