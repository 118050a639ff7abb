/*
 * Option pages, each with a fixed integer value from 0 to 6.
 */
namespace VelriTro.WPFGUI.WindowView.Options.Constants
	{
	public enum OptionPage: int {	App_General=0,App_Startup=1,App_Appreance=2,App_Network=3,App_Defaults=4,Doc_Settings=5,Doc_Maintenance=6 }
	}
