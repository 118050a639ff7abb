/*
 * Models a per-link note with a plain text part and a secret part. The secret part is held as
 * encrypted bytes plus an optional decrypted copy, NoteUnlocked. Encryption and decryption are
 * never done here: callers pass delegates to UnlockSecretNote and UpdateSecretNote. The derived
 * flags HaveNote, HaveNoteSecret, HaveNoteUnlocked, ShowHidden, ShowUnlock and HideUnlock are
 * computed on read. Each setter that feeds them raises the matching change notifications, so bound
 * views refresh. Identity and hashing defer to the LinkURL built from the link ID.
 */
using System;
using WelmeLio.Core.Common;
using VelriTro.Storage.Contract.Interface.Common;
using VelriTro.Storage.Contract.Structure;
namespace VelriTro.Storage.Contract.Model.Composite {
    public class LinkNote : NotificationObject, ILinkIDEquate {
        private readonly LinkURL _linkUrl;
        private string _strName;
        private string _strNote;
        private byte[] _noteSecret;
        private DateTime? _dateModified;
        private string _strNoteUnlocked;

        public LinkNote(ILinkID linkId) {
            this._linkUrl = new LinkURL(linkId);
        }

        public string FullPath {
            get { return this._linkUrl.FullPath; }
        }

        public long SiteID {
            get { return this._linkUrl.SiteID; }
        }

        public string SitePath {
            get { return this._linkUrl.SitePath; }
        }

        public long PageID {
            get { return this._linkUrl.PageID; }
        }

        public string PagePath {
            get { return this._linkUrl.PagePath; }
        }

        public string Name {
            get { return string.IsNullOrEmpty(this._strName) ? this.FullPath : this._strName; }
            set { this.SetAndNotify(ref this._strName, value); }
        }

        public string Note {
            get { return this._strNote; }
            set {
                // Null is stored as "", so HaveNote is false for both null and empty input.
                value = value ?? string.Empty;
                // HaveNote is re-announced only when SetAndNotify returns true.
                if (this.SetAndNotify(ref this._strNote, value)) {
                    this.RaisePropertyChanged(nameof(this.HaveNote));
                }
            }
        }

        public byte[] NoteSecret {
            get { return this._noteSecret; }
            set {
                // Both flags that depend on the encrypted bytes are re-announced together when
                // SetAndNotify returns true.
                if (this.SetAndNotify(ref this._noteSecret, value)) {
                    this.RaisePropertyChanged(nameof(this.HaveNoteSecret));
                    this.RaisePropertyChanged(nameof(this.ShowHidden));
                }
            }
        }

        public string NoteUnlocked {
            get { return this._strNoteUnlocked; }
            // Writable only inside the class, through UnlockSecretNote, UpdateSecretNote and
            // ClearSecretNote. Null is coerced to "", so this never holds null after a write.
            private set {
                value = value ?? string.Empty;
                // Four derived flags read HaveNoteUnlocked, so all four are re-announced when the
                // value is stored.
                if (this.SetAndNotify(ref this._strNoteUnlocked, value)) {
                    this.RaisePropertyChanged(nameof(this.HaveNoteUnlocked));
                    this.RaisePropertyChanged(nameof(this.ShowHidden));
                    this.RaisePropertyChanged(nameof(this.ShowUnlock));
                    this.RaisePropertyChanged(nameof(this.HideUnlock));
                }
            }
        }

        public DateTime? DateModified {
            get { return this._dateModified; }
            set { this.SetAndNotify(ref this._dateModified, value); }
        }

        public bool HaveNote {
            get { return !string.IsNullOrEmpty(this._strNote); }
        }

        public bool HaveNoteSecret {
            get { return this._noteSecret != null && this._noteSecret.Length > 0; }
        }

        public bool HaveNoteUnlocked {
            get { return !string.IsNullOrEmpty(this._strNoteUnlocked); }
        }

        /// <summary>
        /// True only when encrypted bytes exist and no decrypted text is held. With no secret, it
        /// is false whatever the unlocked state.
        /// </summary>
        public bool ShowHidden {
            get {
                if (!this.HaveNoteSecret)
                    return false;
                return !this.HaveNoteUnlocked;
                }
        }

        public bool ShowUnlock {
            get { return !this.HaveNoteUnlocked; }
        }

        public bool HideUnlock {
            get { return this.HaveNoteUnlocked; }
        }

        /// <summary>
        /// Returns false without calling funcDecrypt when there are no encrypted bytes. Otherwise
        /// it stores the delegate's result and reports whether that result is non-empty, so a null
        /// or "" result returns false.
        /// </summary>
        public bool UnlockSecretNote(Func<byte[], string> funcDecrypt) {
            if (!this.HaveNoteSecret)
                return false;
            this.NoteUnlocked = funcDecrypt(this._noteSecret);
            return this.HaveNoteUnlocked;
        }

        /// <summary>
        /// Acts only when newNote differs from the current decrypted text. It stores newNote first,
        /// then drops the secret if the stored text is empty, or encrypts newNote if not. The
        /// return value is whether encrypted bytes exist afterwards, even when nothing changed. For
        /// example, newNote "" stores "", sets NoteSecret to null and returns false.
        /// </summary>
        public bool UpdateSecretNote(string newNote, Func<string, byte[]> funcEncrypt) {
            if (!string.Equals(this._strNoteUnlocked, newNote)) {
                this.NoteUnlocked = newNote;
                if (string.IsNullOrEmpty(this._strNoteUnlocked)) {
                    this.NoteSecret = null;
                } else {
                    this.NoteSecret = funcEncrypt(newNote);
                }
            }
            return this.HaveNoteSecret;
        }

        /// <summary>
        /// Clears only the decrypted copy and leaves NoteSecret alone, so ShowHidden becomes true
        /// again if a secret exists. Returns true only when there was text to clear.
        /// </summary>
        public bool ClearSecretNote() {
            if (!string.IsNullOrEmpty(this._strNoteUnlocked)) {
                this.NoteUnlocked = string.Empty;
                return true;
            }
            return false;
        }

        /* Public - IEquatable */
        public bool Equals(ILinkIDEquate other) {
            return this._linkUrl.Equals(other);
        }

        /* Public - Object Overrides */
        public override bool Equals(object obj) {
            return this._linkUrl.Equals(obj);
        }

        public override int GetHashCode() {
            return this._linkUrl.GetHashCode();
        }
    }
}
