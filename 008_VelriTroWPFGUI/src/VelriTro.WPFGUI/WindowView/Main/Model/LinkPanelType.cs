/*
 * Kinds of link panel, each with a fixed integer value; None is 8.
 */
namespace VelriTro.WPFGUI.WindowView.Main.Model
	{
	public enum LinkPanelType: int
		{
		Link=0,Tags=1,Notes=2,Page=3,Content=4,AutoFile=5,ConstructLZ=6,ConstructQL=7,None=8
		}
	}
