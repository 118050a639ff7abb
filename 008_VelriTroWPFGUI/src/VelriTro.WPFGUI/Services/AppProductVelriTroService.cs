using System.Reflection;
using WelmeLio.ApplicationCore.Boot.Services;

namespace VelriTro.WPFGUI.Services
{
    /// <summary>What the desktop program is: the same product as the browser's message host, run as a desktop program.</summary>
    public class AppProductVelriTroService : AppProductService
    {
        public override StartupType StartupMode { get { return StartupType.Desktop; } }

        public override bool AllowPortable { get { return true; } }

        public override string ProductCode { get { return "LINKR"; } }

        public override string LicenseRolesRequired { get { return "PRO_FULL"; } }

        public override string GetAboutText()
        {
            return "VelriTro " + Assembly.GetExecutingAssembly().GetName().Version + "\nA manager of links: bookmarks, feeds, notes and tags in one document.";
        }
    }
}
