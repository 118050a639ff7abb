/*
 * Handles a password-derived key for one storage. The salt and the password hash are kept as
 * general settings under "Encryption/Salt" and "Encryption/Password", while the key lives only in
 * memory. Salt and hash load lazily and are then cached, and the key is set only by SetPassword,
 * ChangePassword or Authenticate. EncryptMessage and DecryptMessage use whatever key is current,
 * so one of those three must succeed first. Clear drops the cached values, Reset also blanks the
 * stored settings, and Dispose clears the cache and detaches the storage.
 */
using System;

using WelmeLio.Core.Architecture.Helper;

using VelriTro.Engine.Helper;
using VelriTro.Storage.Contract.Constant;
using VelriTro.Storage.Contract.Interface.Storage;


namespace VelriTro.Engine.Document
{
    public class SecretManager
    {
        private bool _bDisposed = false;
        private IVelriTroStorage _linkerStorage = null;
        private string _secretSalt = null;
        private string _secretPW = null;
        /// <summary>
        /// The derived key is never written to settings; it has to be rebuilt from the password in
        /// each session.
        /// </summary>
        private byte[] _secretKey = null;


        public SecretManager(IVelriTroStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
        }


        #region Disposer

        public void Dispose()
        {
            this.DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On the finalizer path bDisposing is false, so Clear and the storage detach are skipped;
        /// the flag is set either way.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    this.Clear();

                    _linkerStorage = null;
                }
            }

            _bDisposed = true;
        }

        protected bool Disposed
        {
            get
            {
                return _bDisposed;
            }
        }

        protected void ThrowIfDisposed()
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }

        ~SecretManager()
        {
            this.DisposeObject(false);
        }

        #endregion

        public void Close()
        {
            this.Dispose();
        }

        public string Salt
        {
            get
            {
                // The first read loads the stored salt. If none is stored, a new salt is created
                // and saved, so later hashes reuse it.
                if (_secretSalt == null)
                {
                    _secretSalt = this.GetSetting("Encryption/Salt", (string)null);
                    if (_secretSalt == null)
                    {
                        _secretSalt = IdentityFunctions.CreateSalt();
                        // If the storage is detached, the save returns false and the new salt
                        // exists only in this instance's cache.
                        this.UpdateSetting("Encryption/Salt", _secretSalt);
                    }
                }

                return _secretSalt;
            }
        }

        public string Hash
        {
            get
            {
                if (_secretPW == null)
                {
                    // Empty is the default, so HaveHash is false until a password has been stored.
                    _secretPW = this.GetSetting("Encryption/Password", string.Empty);
                }

                return _secretPW;
            }
        }

        public bool HaveHash
        {
            get
            {
                return !string.IsNullOrEmpty(this.Hash);
            }
        }

        public byte[] Key
        {
            get
            {
                return _secretKey;
            }
        }

        public bool HaveKey
        {
            get
            {
                // A key that is null or empty counts as absent.
                if (_secretKey == null)
                {
                    return false;
                }

                return _secretKey.Length != 0;
            }
        }

        public bool SetPassword(string password)
        {
            // Only a first password can be set this way; once a hash exists, the call refuses and
            // ChangePassword must be used.
            if (this.HaveHash)
            {
                return false;
            }
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            // The salt is read, or created, before both hashes, so the stored hash and the
            // in-memory key come from the same salt.
            string strSalt = this.Salt;
            _secretPW = IdentityFunctions.HashPassword(password, strSalt);
            _secretKey = IdentityFunctions.HashKey(password, strSalt);

            this.UpdateSetting("Encryption/Password", _secretPW);

            return true;
        }

        /// <summary>
        /// Returns the key derived from the old password, so the caller can re-encrypt data made
        /// with it. Returns null when no hash exists, when the new password is empty, or when the
        /// old password fails validation.
        /// </summary>
        public byte[] ChangePassword(string oldPassword, string newPassword)
        {
            if (!this.HaveHash)
            {
                return null;
            }
            if (string.IsNullOrEmpty(newPassword))
            {
                return null;
            }

            string strOldHash = this.Hash;
            string strSalt = this.Salt;

            byte[] arrKey = null;
            // On a failed validation nothing changes; the salt is kept in every case, so the new
            // key comes from the new password and the old salt.
            if (IdentityFunctions.ValidatePassword(strOldHash, oldPassword, strSalt))
            {
                arrKey = IdentityFunctions.HashKey(oldPassword, strSalt);

                _secretPW = IdentityFunctions.HashPassword(newPassword, strSalt);
                _secretKey = IdentityFunctions.HashKey(newPassword, strSalt);

                this.UpdateSetting("Encryption/Password", _secretPW);
            }

            return arrKey;
        }

        /// <summary>
        /// On success the key is rebuilt from the password; on failure any earlier key stays as it
        /// was.
        /// </summary>
        public bool Authenticate(string password)
        {
            if (!this.HaveHash)
            {
                return false;
            }

            // Hash the password and check it.
            string strHash = this.Hash;
            string strSalt = this.Salt;
            if (IdentityFunctions.ValidatePassword(strHash, password, strSalt))
            {
                _secretKey = IdentityFunctions.HashKey(password, strSalt);
                return true;
            }

            return false;
        }

        public void Reset()
        {
            // Both settings are overwritten with empty strings rather than removed, and Clear then
            // forces the next read to reload them.
            this.UpdateSetting("Encryption/Salt", string.Empty);
            this.UpdateSetting("Encryption/Password", string.Empty);

            this.Clear();
        }

        /// <summary>
        /// Only the cached values are dropped; the stored settings are left untouched.
        /// </summary>
        public void Clear()
        {
            _secretSalt = null;
            _secretPW = null;
            _secretKey = null;
        }

        public string DecryptMessage(byte[] encrypted)
        {
            // Null or empty input returns an empty string without using the key.
            if (encrypted == null || encrypted.Length == 0)
            {
                return string.Empty;
            }

            return IdentityFunctions.DecryptStringFromBytes(encrypted, _secretKey);
        }

        public byte[] EncryptMessage(string original)
        {
            // Null or empty input returns null rather than encrypted bytes.
            if (string.IsNullOrEmpty(original))
            {
                return null;
            }

            return IdentityFunctions.EncryptStringToBytes(original, _secretKey);
        }


        /// <summary>
        /// After Dispose the storage is null, so reads return the supplied default and
        /// UpdateSetting returns false.
        /// </summary>
        private T GetSetting<T>(string strName, T tDefault)
        {
            if (_linkerStorage == null)
            {
                return tDefault;
            }

            return SettingStoreHelper.GetValue<T>(_linkerStorage.SettingsStorage, SettingType.General, strName, tDefault);
        }

        private bool UpdateSetting<T>(string strName, T tValue)
        {
            if (_linkerStorage == null)
            {
                return false;
            }

            return SettingStoreHelper.SetValue<T>(_linkerStorage.SettingsStorage, SettingType.General, strName, tValue);
        }
    }
}
