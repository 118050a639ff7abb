// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.API.Helper
{
    /// <summary>Icons of files, read through the Windows shell.</summary>
    public static class Shell
    {
        /// <summary>
        /// The icon at an icon location ("file" or "file,index", as in a registry DefaultIcon value), large or small;
        /// the system's application icon where the file holds none. The caller disposes it.
        /// </summary>
        public static Icon ExtractIcon(string iconPath, bool largeIcon)
        {
            string strFile = iconPath.Trim().Trim('"');
            int iIndex = 0;
            int iComma = strFile.LastIndexOf(',');
            if (iComma > 0 && int.TryParse(strFile.Substring(iComma + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int iParsed))
            {
                iIndex = iParsed;
                strFile = strFile.Substring(0, iComma).Trim().Trim('"');
            }

            IntPtr[] arrIcon = new IntPtr[1];
            uint uCount = largeIcon
                ? ExtractIconEx(Environment.ExpandEnvironmentVariables(strFile), iIndex, arrIcon, null, 1)
                : ExtractIconEx(Environment.ExpandEnvironmentVariables(strFile), iIndex, null, arrIcon, 1);
            if (uCount == 0 || uCount == uint.MaxValue || arrIcon[0] == IntPtr.Zero)
            {
                return (Icon)SystemIcons.Application.Clone();
            }

            try
            {
                // a copy that owns its handle, so the shell's handle can be freed here
                using (Icon icon = Icon.FromHandle(arrIcon[0]))
                {
                    return (Icon)icon.Clone();
                }
            }
            finally
            {
                DestroyIcon(arrIcon[0]);
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string file, int index, IntPtr[] largeIcons, IntPtr[] smallIcons, uint count);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);
    }
}
