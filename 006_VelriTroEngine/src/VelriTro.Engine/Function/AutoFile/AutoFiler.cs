/*
 * Holds a rule set and its undo history, and converts it to and from JSON text. The rule
 * collection reports property changes and container adds, removals and moves through the IRuleRoot
 * methods. When undo is enabled, those methods record undo actions into the current undo
 * container, then raise RuleChanged for listeners. The current container is either the broker's
 * undo stack or a pending UndoBatch opened by EnterUndoBatch, which ExitUndoBatch closes and
 * pushes as one entry. Saving through ToString with reset sets a storage marker on the undo stack,
 * and HasChanged compares against that marker.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using WelmeLio.Core.ActionUndoStructure;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.ActionUndoStructure.UndoAction;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;
using VelriTro.Engine.Function.AutoFile.Rules.Helper;
using VelriTro.Engine.Function.AutoFile.Rules.Interface;
using VelriTro.Engine.Function.AutoFile.Rules.Shared;
using VelriTro.Engine.Function.AutoFile.Rules.UndoAction;
using VelriTro.Engine.Function.AutoFile.Events;

namespace VelriTro.Engine.Function.AutoFile
{
    public class AutoFiler : IRuleRoot, IRuleElement
    {
        #region Delegates / Events

        /// <summary>
        /// Raised after a recorded property change and after container adds, removals and moves,
        /// but not for the Removing phase.
        /// </summary>
        public event RuleChangeEventDelegate RuleChanged;

        protected virtual void OnRuleChanged(RuleChangeAction changeAction, IRuleElement jobElement)
        {
            if (RuleChanged != null)
            {
                // Resolves the sender to its element before reading the container, so the event
                // carries the element and the container that holds it.
                jobElement = jobElement.GetElement();
                RuleChanged(this, new RuleChangeEventArgs(changeAction, jobElement.GetContainer(), jobElement));
            }
        }

        protected virtual void OnRuleChanged(RuleChangeAction changeAction, IItemContainer jobContainer, object jobRule)
        {
            if (RuleChanged != null)
            {
                RuleChanged(this, new RuleChangeEventArgs(changeAction, jobContainer , jobRule));
            }
        }

        public event EventHandler CleanerChanged;

        protected virtual void OnCleanerChanged()
        {
            if (CleanerChanged != null)
            {
                CleanerChanged(this, EventArgs.Empty);
            }
        }

        #endregion
        #region Fields

        private string _strFileName = string.Empty;
        private readonly RuleCollection _ruleCollection;
        /// <summary>
        /// Counts property changes only; container adds, removals and moves do not increment it.
        /// </summary>
        private int _intChangeCount = 0;
        private readonly ActionUndoBroker _actionUndoBroker;
        /// <summary>
        /// Where new undo actions go: the undo stack itself, or an UndoBatch while a batch is open.
        /// </summary>
        private IActionContainer _currentUndoContainer;
        private bool _undoEnabled = false;
        private int _intVersion = 0;

        #endregion
        #region Construction

        public AutoFiler()
        {
            _ruleCollection = new RuleCollection(this);
            _actionUndoBroker = new ActionUndoBroker();
            _currentUndoContainer = _actionUndoBroker.UndoStack;            
        }

        /// <summary>
        /// Copy path used by Clone: keeps the file name and version and clones each rule into a new
        /// collection. It starts a fresh undo broker, so the copy has no undo history, and after
        /// ResetChanges it has no pending changes.
        /// </summary>
        private AutoFiler(AutoFiler ruleSetCopy)
        {
            _strFileName = ruleSetCopy._strFileName;
            _intVersion = ruleSetCopy._intVersion;
            _actionUndoBroker = new ActionUndoBroker();
            _currentUndoContainer = _actionUndoBroker.UndoStack;
            _ruleCollection = new RuleCollection(this);
            foreach (Rule_Base rule in ruleSetCopy.Rules)
            {
                _ruleCollection.Add(rule.Clone());
            }
            _ruleCollection.ResetChanges();
        }

        #endregion
        #region Properties

        [XmlIgnore]
        public string Name
        {
            get
            {
                // An unsaved set with an empty file name shows the fixed label; otherwise the name
                // is the file name without folder or extension, e.g. "C:\Rules\Inbox.cleaner"
                // gives "Inbox".
                if (String.IsNullOrEmpty(_strFileName))
                {
                    return "New Rule Set";
                }
                else
                {
                    return Path.GetFileNameWithoutExtension(_strFileName);
                }
            }
        }

        [XmlIgnore]
        public string FileName => _strFileName;

        [XmlIgnore]
        public ActionUndoBroker UndoBroker => _actionUndoBroker;

        [XmlIgnore]
        public bool UndoEnabled
        {
            get
            {
                return _undoEnabled;
            }
            set
            {
                _undoEnabled = value;
            }
        }

        /// <summary>
        /// Increased in ResetChangeCount by the value ResetChanges returns, each time a save resets
        /// changes.
        /// </summary>
        [XmlIgnore]
        public int Version => _intVersion;

        #endregion
        #region Properties (Aggregates)

        public RuleCollection Rules => _ruleCollection;

        #endregion
        #region Public Methods

        public AutoFiler Clone()
        {
            return new AutoFiler(this);
        }

        public bool HasChanged()
        {
            // True when the undo stack has moved away from the marker set at the last save with
            // reset; undoing back to that point counts as unchanged.
            return !_actionUndoBroker.UndoStack.AtStorageMarker();
        }

        /// <summary>
        /// Returns true only when it opens a new batch; if a batch is already open, it leaves that
        /// batch in place and returns false, so callers can tell whether this call owns the batch.
        /// Actions pushed in the meantime collect in the batch, not on the undo stack.
        /// </summary>
        public bool EnterUndoBatch()
        {
            if (!(_currentUndoContainer is UndoBatch))
            {
                _currentUndoContainer = new UndoBatch();
                return true;
            }
            return false;
        }

        public bool ExitUndoBatch()
        {
            UndoBatch ubResult = _currentUndoContainer as UndoBatch;
            bool bResult = false;
            // An empty batch, or no batch at all, is dropped rather than pushed, so undo never
            // gets an entry that does nothing; either way the current container returns to the
            // undo stack.
            if (ubResult?.Count > 0)
            {
                _actionUndoBroker.UndoStack.Push(ubResult);
                bResult = true;
            }

            _currentUndoContainer = _actionUndoBroker?.UndoStack;
            return bResult;
        }

        #endregion
        #region IRuleElement interface

        [XmlIgnore]
        IRuleElement IRuleElement.Parent
        {
            get
            {
                // The rule set is the root of the element tree, so it has no parent.
                return null;
            }
        }

        #endregion
        #region IRuleRoot interface

        void IRuleRoot.OnValueChanging(IRuleElement sender, string propertyName, object value)
        {
            _intChangeCount++;
            // Actions are not recorded while the broker is applying an undo or redo, so replaying
            // history does not add new history.
            if (_undoEnabled && !_actionUndoBroker.UndoRedo)
            {
                _currentUndoContainer.Push(new UndoElementProperty(sender, propertyName, value));
            }
            OnRuleChanged(RuleChangeAction.Changed, sender);
        }

        void IRuleRoot.OnContainerChange(IItemContainer sender, CollectionChangeAction changeAction, int intPosition)
        {
            if (_undoEnabled && !_actionUndoBroker.UndoRedo)
            {
                // The removal is recorded at Removing, while the item is still at intPosition, so
                // the undo action can capture it. The listener event is raised only at Removed,
                // when the item is gone, so it carries no rule.
                switch (changeAction)
                {
                    case CollectionChangeAction.Added:
                        _currentUndoContainer.Push(new UndoContainerAdd(sender, intPosition));
                        break;
                    case CollectionChangeAction.Removing:
                        _currentUndoContainer.Push(new UndoContainerRemove(sender, intPosition));
                        break;
                }
            }

            switch (changeAction)
            {
                case CollectionChangeAction.Added:
                    OnRuleChanged(RuleChangeAction.Added, sender, sender[intPosition]);
                    break;
                case CollectionChangeAction.Removed:
                    OnRuleChanged(RuleChangeAction.Removed, sender, null);
                    break;
            }
        }

        void IRuleRoot.OnContainerChange(IItemContainer sender, CollectionChangeAction changeAction, int intPosition, int intOtherIndex)
        {
            if (_undoEnabled && !_actionUndoBroker.UndoRedo)
            {
                if (changeAction == CollectionChangeAction.Moved)
                {
                    _currentUndoContainer.Push(new UndoContainerMove(sender, intPosition, intOtherIndex));
                }
            }

            if (changeAction == CollectionChangeAction.Moved)
            {
                // Passes the element found at intOtherIndex after the move.
                OnRuleChanged(RuleChangeAction.Moved, sender, sender[intOtherIndex]);
            }
        }

        #endregion
        #region SaveLoad

        public static AutoFiler FromString(string strValue)
        {
            AutoFiler afRuleValue = null;
            if (!String.IsNullOrEmpty(strValue))
            {
                // The longer prefix is rewritten first. If the general replacement ran first,
                // "Linker.Engine.AutoFile" would become "VelriTro.Engine.AutoFile" instead of
                // "VelriTro.Engine.Function.AutoFile".
                strValue = strValue.Replace("Linker.Engine.AutoFile", "VelriTro.Engine.Function.AutoFile");
                strValue = strValue.Replace("Linker.Engine", "VelriTro.Engine");

                using (TextReader sr = new StringReader(strValue))
                {
                    afRuleValue = JSON.DecodeFrom<AutoFiler>(sr);
                }
            }

            // Null or empty input, or a decode that returns null, yields a new empty AutoFiler; an
            // exception from decoding is not caught here and goes to the caller.
            if (afRuleValue == null)
            {
                afRuleValue = new AutoFiler();
            }
            // A loaded set starts with no file name and no pending rule changes, whatever the text
            // contained.
            afRuleValue._strFileName = String.Empty;
            afRuleValue._ruleCollection.ResetChanges();
            return afRuleValue;
        }

        public static string ToString(AutoFiler rcSave, bool bResetChanges)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            using (TextWriter sw = new StringWriter(sb))
            {
                OutputOptions ooOutputOptions = new OutputOptions()
                {
                    UseExtensions = true
                };
                JSON.EncodeTo(rcSave, sw, ooOutputOptions);
            }

            // With bResetChanges, the text is treated as saved: the version grows and the undo
            // stack marker moves, so HasChanged returns false until the next edit.
            if (bResetChanges)
            {
                rcSave.ResetChangeCount();
                rcSave._actionUndoBroker.UndoStack.SetStorageMarker();
            }

            return sb.ToString();
        }

        public static string CheckFileName(string strFileName)
        {
            // Keeps the folder and base name but forces the ".cleaner" extension, e.g.
            // "C:\Rules\Inbox.txt" becomes "C:\Rules\Inbox.cleaner" on Windows.
            return $"{Path.GetDirectoryName(strFileName)}{Path.DirectorySeparatorChar}{Path.GetFileNameWithoutExtension(strFileName)}.cleaner";
        }

        #endregion
        #region Private Methods

        private void ResetChangeCount()
        {
            _intVersion += _ruleCollection.ResetChanges();
        }

        #endregion
    }
}
