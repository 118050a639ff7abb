/*
 * Abstract base for one auto-file rule step. It carries a per-run numeric ID, a display name, an
 * enabled flag and one RuleShare_LinkMatch, while derived types supply the processor, the clone,
 * the type name and the rule type. Property changes are reported to the root through the owning
 * container, and SetOwner passes ownership on to the link match.
 */
using System.Xml.Serialization;


using WelmeLio.Core.Common;
using VelriTro.Engine.Function.AutoFile.Constants;
using VelriTro.Engine.Function.AutoFile.RuleProcessors;
using VelriTro.Engine.Function.AutoFile.Rules.Helper;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;

namespace VelriTro.Engine.Function.AutoFile.Rules.Shared
{
    public abstract class Rule_Base : NotificationObject, IRuleElement
    {
        protected internal abstract Processor_Base CreateProcessor();
       
        protected internal abstract Rule_Base Clone();

        private IItemContainer _rcOwner;

        private readonly long _lnID;
        private string _strName;

        private readonly RuleShare_LinkMatch _linkMatch;
       
        private bool _bEnabled;

        /// <summary>
        /// Shared counter: each construction, clones included, takes the next value, so IDs start
        /// at 0 within a run and are not serialised.
        /// </summary>
        private static long s_lngRuleID;

        protected Rule_Base()
        {
            _lnID = s_lngRuleID++;
            
            _strName = string.Empty;
            _linkMatch = new RuleShare_LinkMatch();
            _bEnabled = true;
        }

        protected Rule_Base(Rule_Base ruleCopy)
        {
            // A copy gets a fresh ID and its own clone of the link match, while its owner stays
            // null until it is added somewhere.
            _lnID = s_lngRuleID++;

            _strName = ruleCopy._strName;
            _linkMatch = ruleCopy._linkMatch.Clone();
            _bEnabled = ruleCopy._bEnabled;
        }


        [XmlIgnore]
        public IItemContainer Owner => _rcOwner;

        [XmlIgnore]
        public long ID => _lnID;

        public string Name
        {
            get
            {
                // An empty name is replaced and stored without notification, so a TypeName of
                // "Move" gives "New Move Step". Setting Name to empty brings the default back on
                // the next read.
                if (string.IsNullOrEmpty(_strName))
                {
                    _strName = "New " + TypeName + " Step";
                }

                return _strName;
            }
            set => SetAndNotifyChanging(ref _strName, value , nameof(Name),NotifyChange);
        }

        [XmlIgnore]
        public abstract string TypeName { get; }

        [XmlIgnore]
        public abstract RuleType RuleType { get; }

        public bool Enabled
        {
            get => _bEnabled;
            set => SetAndNotifyChanging(ref _bEnabled, value , nameof(Enabled), NotifyChange);

        }

        public RuleShare_LinkMatch LinkMatch => _linkMatch;

        [XmlIgnore]
        public abstract bool CanExecute { get; }


        [XmlIgnore]
        IRuleElement IRuleElement.Parent => _rcOwner;

        public Processor_Base GetProcessor()
        {
            // Each call builds a new processor.
            return CreateProcessor();
        }

        protected internal virtual void SetOwner(IItemContainer rcOwner)
        {
            _rcOwner = rcOwner;
            // The link match points at this rule only while the rule has an owner, so its edits
            // stop reaching the root once the rule is removed.
            _linkMatch.SetOwner(_rcOwner == null ? null : this);
        }

        protected void NotifyChange(string propertyName, object oldValue)
        {
            _rcOwner.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }



    }
}
