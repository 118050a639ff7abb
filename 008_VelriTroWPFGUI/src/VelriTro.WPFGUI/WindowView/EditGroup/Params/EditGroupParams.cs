/*
 * Bundles what the group editor gets from its caller: the document, the id of the group being
 * edited, and two optional callbacks, one to validate a proposed name and one to announce that the
 * group was saved.
 */
using VelriTro.Engine.Document;
using System;

namespace VelriTro.WPFGUI.WindowView.EditGroup.Params
{
    public class EditGroupParams
    {
        private readonly VelriTroDocument _linkerDocument;
        private readonly Func<Guid, string, bool> _funcCheckNameCallback;
        private readonly Action<Guid> _actionUpdateCallback;
        private Guid _groupID = Guid.Empty;

        public EditGroupParams(VelriTroDocument linkerDocument, Guid groupID, Func<Guid, string, bool> funcCheckNameCallback, Action<Guid> actionUpdateCallback)
        {
            this._linkerDocument = linkerDocument;
            this._funcCheckNameCallback = funcCheckNameCallback;
            this._actionUpdateCallback = actionUpdateCallback;
            this._groupID = groupID;
        }

        public VelriTroDocument Document => _linkerDocument;

        public Guid GroupID => _groupID;

        public bool CheckNameValid(string name)
        {
            // With no callback every name counts as valid; otherwise the group id is passed along
            // with the name to the callback.
            return _funcCheckNameCallback == null || _funcCheckNameCallback(_groupID, name);
        }

        public void NotifyGroupChanged()
        {
            // Does nothing when no update callback was given.
            _actionUpdateCallback?.Invoke(_groupID);
        }

    }
}
