/*
 * Chooses among three startup options: no file, the last file opened, or a file list.
 */
namespace VelriTro.WPFGUI.Constant
{
    public enum StartupFileMode
    {
        None,
        LastFileOpened,
        FileList
    }
}
