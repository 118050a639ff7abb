/*
 * Three password dialog modes: initialise, change, or enter.
 */
namespace VelriTro.WPFGUI.WindowView.EnterPassword.Constant
{
    public enum PasswordMode
    {
        Initialise,
        Change,
        Enter
    }
}
