/*
 * View model for the password dialog in three modes: create, change and enter. Assigning
 * Parameters resets every field and picks the mode, forcing Initialise when the document's secrets
 * have no hash. Entry_Initialise then sets the labels for that mode. Each edit of a password field
 * reruns Entry_UpdateMessage to refresh the warnings, Entry_IsValid decides whether Save is
 * enabled, and Entry_Apply calls the document's secret manager when CompleteOperation receives
 * "Save". Save can do nothing until Parameters holds a document, because Entry_Apply returns false
 * without one.
 */
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Extensions;
using System.Text;
using VelriTro.Engine.Document;
using VelriTro.Engine.Helper;
using VelriTro.WPFGUI.WindowView.EnterPassword.Constant;
using VelriTro.WPFGUI.WindowView.EnterPassword.Params;
using VelriTro.WPFGUI.WindowView.Shared;

namespace VelriTro.WPFGUI.WindowView.EnterPassword
{
	public class WindowEnterPasswordModel : VelriTroWindowViewModel
	{
		private EnterPasswordParams _passwordParams;
		/// <summary>
		/// _passwordMode holds the effective mode, which can differ from Parameters.Mode.
		/// </summary>
		private PasswordMode _passwordMode;
		private string _passwordEntry = string.Empty;
		private string _passwordConfirm = string.Empty;
		private string _passwordOld = string.Empty;
		private string _messageInstruction = string.Empty;
		private string _passwordName = "Password";
		private string _messageWarning = string.Empty;
		private bool _showPasswordOld;
		private bool _showConfirm;
		private bool _showPasswordChars;

		public WindowEnterPasswordModel()
			: base()
		{
			return;
		}

		protected override void DisposeObject()
		{
			// Clearing Parameters resets the entry fields; with no document, Entry_Initialise is
			// skipped.
			Parameters = null;

			base.DisposeObject();
			return;
		}

		public EnterPasswordParams Parameters
		{
			get { return _passwordParams; }
			set
			{
				// Assigning the same object again does nothing, so whatever the user has typed is
				// kept.
				if (!object.Equals(_passwordParams, value))
				{
					Instruction = string.Empty;
					WarningMessage = string.Empty;
					PasswordOld = string.Empty;
					PasswordEntry = string.Empty;
					PasswordConfirm = string.Empty;
					ShowPasswordOld = false;
					ShowConfirm = false;

					_passwordParams = value;
					if (_passwordParams?.Document != null)
					{
						var secretManager = _passwordParams.Document.Secrets;
						_passwordMode = _passwordParams.Mode;
						// if no hash key then ignore supplied mode
						if (!secretManager.HaveHash)
						{
							_passwordMode = PasswordMode.Initialise;
						}
						Entry_Initialise();
					}
				}
			}
		}


		public string PasswordOld
		{
			get { return _passwordOld; }
			set
			{
				if (SetAndNotify(ref _passwordOld, value, nameof(PasswordOld))) { Entry_UpdateMessage(); }
			}
		}

		public string PasswordEntry
		{
			get { return _passwordEntry; }
			set
			{
				if (SetAndNotify(ref _passwordEntry, value, nameof(PasswordEntry))) { Entry_UpdateMessage(); }
			}
		}

		public string PasswordConfirm
		{
			get { return _passwordConfirm; }
			set
			{
				if (SetAndNotify(ref _passwordConfirm, value, nameof(PasswordConfirm))) { Entry_UpdateMessage(); }
			}
		}

		public string Instruction
		{
			get { return _messageInstruction; }
			set
			{
				SetAndNotify(ref _messageInstruction, value);
			}
		}

		public string PasswordName
		{
			get { return _passwordName; }
			set
			{
				SetAndNotify(ref _passwordName, value);
			}
		}

		public bool ShowPasswordOld
		{
			get { return _showPasswordOld; }
			set
			{
				SetAndNotify(ref _showPasswordOld, value);
			}
		}

		public bool ShowConfirm
		{
			get { return _showConfirm; }
			set
			{
				SetAndNotify(ref _showConfirm, value);
			}
		}

		public bool ShowPasswordChars
		{
			get { return _showPasswordChars; }
			set
			{
				if (SetAndNotify(ref _showPasswordChars, value))
				{
					// HidePasswordChars has no backing field, so its change is announced here.
					RaisePropertyChanged(nameof(HidePasswordChars));
				}
			}
		}

		public bool HidePasswordChars
		{
			get { return !_showPasswordChars; }
		}

		public string WarningMessage
		{
			get { return _messageWarning; }
			set
			{
				if (SetAndNotify(ref _messageWarning, value))
				{
					RaisePropertyChanged(nameof(ShowWarningMessage));
				}
			}
		}

		public bool ShowWarningMessage
		{
			get { return !string.IsNullOrEmpty(_messageWarning); }
		}

		public bool? CompleteOperation(string parameter)
		{
			switch (parameter)
			{
				case "Save":
				{
					if (Entry_Apply())
					{
						return true;
					}
					// This warning lasts only until the next edit of a password field, when
					// Entry_UpdateMessage rewrites it. The null return below keeps the dialog
					// open.
					WarningMessage = $"Invalid password";
					break;
				}
				default:
				{
					// Any other parameter, including null, is treated as cancel.
					return false;
				}
			}
			return null;
		}

		public bool CanCompleteOperation(string parameter)
		{
			switch (parameter)
			{
				case "Save":
					// This result drives the Save button's enabled state through CanClose in the
					// window.
					return Entry_IsValid();

				default:
				{
					return true;
				}
			}
		}

		RelayCommand _relayCmdShowPasswordChars;
		public RelayCommand CommandShowPasswordChars
		{
			get
			{
				// The command is created on first access and reused afterwards; it can always run
				// and only flips ShowPasswordChars.
				return _relayCmdShowPasswordChars
					?? (_relayCmdShowPasswordChars = new(ActionShowPassword, ActionCanShowPassword));
			}
		}

		private void ActionShowPassword(object objParams)
		{
			ShowPasswordChars = !ShowPasswordChars;
			return;
		}

		private bool ActionCanShowPassword(object objParam)
		{
			return true;
		}

		#region Password Entry

		public void Entry_Initialise()
		{
			// Unknown modes fall into the Initialise branch, here and in the validity and message
			// checks.
			switch (_passwordMode)
			{
				case PasswordMode.Initialise:
				default:
				{
					Instruction = "Please create a new password to update and view secret content.";
					PasswordName = "Password";
					ShowPasswordOld = false;
					ShowConfirm = true;
					break;
				}
				case PasswordMode.Change:
				{
					Instruction = "Enter the old password, then the new password to change.";
					PasswordName = "New Password";
					ShowPasswordOld = true;
					ShowConfirm = true;
					break;
				}
				case PasswordMode.Enter:
				{
					Instruction = "Enter the password to view secret content.";
					PasswordName = "Password";
					ShowPasswordOld = false;
					ShowConfirm = false;
					break;
				}
			}
			// The fields are cleared again and WarningMessage is cleared last, so the dialog opens
			// without any warning the clearing may have produced.
			PasswordOld = string.Empty;
			PasswordEntry = string.Empty;
			PasswordConfirm = string.Empty;
			WarningMessage = string.Empty;
			return;
		}

		public bool Entry_IsValid()
		{
			bool ready = false;
			bool passwordOldBlank = string.IsNullOrEmpty(_passwordOld);
			// Example: if PasswordComplexity returns 2, passwordTooSimple is true and Save is
			// disabled in every mode; a value of 3 or more passes.
			bool passwordTooSimple = (IdentityFunctions.PasswordComplexity(_passwordEntry) < 3);
			bool passwordMatch = string.Equals(_passwordEntry, _passwordConfirm);

			// determine if ready to change password
			switch (_passwordMode)
			{
				case PasswordMode.Initialise:
				default:
				{
					ready = (!passwordTooSimple && passwordMatch);
					break;
				}
				case PasswordMode.Change:
				{
					// Change example: a complex new password with a matching confirm but a blank
					// old password still gives false.
					ready = ((!passwordOldBlank && !passwordTooSimple) && passwordMatch);
					break;
				}
				case PasswordMode.Enter:
				{
					// Enter mode ignores the hidden confirm field but still applies the complexity
					// threshold.
					ready = !passwordTooSimple;
					break;
				}
			}
			return ready;
		}

		public bool Entry_Apply()
		{
			var secretManager = _passwordParams?.Document?.Secrets;
			if (secretManager == null) { return false; }

			// determine if ready to change password
			if (!Entry_IsValid()) { return false; }

			switch (_passwordMode)
			{
				case PasswordMode.Initialise:
				default:
				{
					return secretManager.SetPassword(_passwordEntry);
				}
				case PasswordMode.Change:
				{
					// Attempt change password
					_passwordParams.OldKey = secretManager.ChangePassword(_passwordOld, _passwordEntry);
					// The result of ChangePassword is stored in Parameters.OldKey for the caller;
					// a non-null value counts as success.
					return (_passwordParams.OldKey != null);
				}
				case PasswordMode.Enter:
				{
					return secretManager.Authenticate(_passwordEntry);
				}
			}
		}

		private void Entry_UpdateMessage()
		{
			StringBuilder sbMessage = new();
			bool passwordTooSimple = (IdentityFunctions.PasswordComplexity(_passwordEntry) < 3);
			bool passwordMatch = string.Equals(_passwordEntry, _passwordConfirm);

			// determine if ready to change password
			switch (_passwordMode)
			{
				case PasswordMode.Initialise:
				case PasswordMode.Change:
				default:
				{
					// indicate choices available
					if (passwordTooSimple) { sbMessage.AppendNewLine("The new password needs to be more complex."); }
					// Both messages can be shown at once.
					if (!passwordMatch) { sbMessage.AppendNewLine("The two new passwords must match."); }
					break;
				}
				case PasswordMode.Enter:
				{
					// Enter mode shows no live warnings, so the message becomes empty.
					break;
				}
			}
			WarningMessage = sbMessage.ToString();
			return;
		}

		#endregion


	}
}
