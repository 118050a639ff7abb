/*
 * Carries the mode and document into the password view model, and receives OldKey back after a
 * change.
 */
using VelriTro.Engine.Document;
using VelriTro.WPFGUI.WindowView.EnterPassword.Constant;

namespace VelriTro.WPFGUI.WindowView.EnterPassword.Params
{
	public class EnterPasswordParams
	{
		public PasswordMode Mode { get; set; }

		public VelriTroDocument Document { get; set; }

		public byte[] OldKey { get; set; }
	}
}
