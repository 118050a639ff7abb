/*
 * Holds a note for a page, keyed by a page ID given directly or taken from an ILinkID, together
 * with the note text and a separate byte array in NoteSecret. Setting Note or NoteSecret raises
 * change notification. AppendIfDifferent adds text to the note, skipping empty input and text
 * equal to the whole note.
 */
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Interface.Common;

namespace VelriTro.Storage.Contract.Model.Storage
{
    public class PageNote : NotificationObject
    {
        // Data
        private long _lngPageID;

        private string _strNote;

        private byte[] _noteSecret;








        // Construction
        public PageNote(long pageID)
        {
            _lngPageID = pageID;
        }

        public PageNote(ILinkID linkUrl)
        {
            _lngPageID = linkUrl.PageID;
        }







        // Public properties

        public long PageID
        {
            get { return _lngPageID; }
            private set { _lngPageID = value; }
        }

        public string Note
        {
            get { return _strNote; }
            set
            {
                SetAndNotify(ref _strNote, value);
            }
        }

        public byte[] NoteSecret
        {
            get { return _noteSecret; }
            set
            {
                SetAndNotify(ref _noteSecret, value);
            }
        }




        // Action support

        public bool HaveNote => ! string.IsNullOrEmpty(_strNote);


        /// <summary>
        /// Appending "b" to "a" gives "a\n\nb". Appending "b" again gives "a\n\nb\n\nb", because
        /// the check compares against the whole note and not its last part. The field is written
        /// directly, so no notification is raised.
        /// </summary>
        public void AppendIfDifferent(string noteAppend)
        {
            if (string.IsNullOrEmpty(noteAppend))
            {
                return;
            }

            if (string.Equals(_strNote, noteAppend))
            {
                return;
            }

            if (string.IsNullOrEmpty(_strNote))
            {
                _strNote = noteAppend;
                return;
            }

            _strNote = _strNote + "\n\n" + noteAppend;
        }
    }
}
