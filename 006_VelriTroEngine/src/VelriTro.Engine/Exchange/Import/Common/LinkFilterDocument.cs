using System.Linq;
using VelriTro.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Location.Extras;

namespace VelriTro.Engine.Exchange.Import.Common
{
    public class LinkFilterDocument : ILinkFilter
    {
        #region Methods (LinkFilter)

        public bool Filter(Url urlLink)
        {
            string strForbidenPath = null;

            // Host names must match these entries exactly.
            switch (urlLink.HostName())
            {
                case "ns.adobe.com":
                case "ns.microsoft.com":
                case "schemas.microsoft.com":
                case "schemas.openxmlformats.org":
                    return false;

                case "purl.org":
                    strForbidenPath = "dc";
                    break;

                case "dublincore.org":
                case "www.w3.org":
                    strForbidenPath = "schema";
                    break;
            }

            if (!string.IsNullOrEmpty(strForbidenPath))
            {
                if (urlLink.Parts.Filter(PartType.Path).Any(part => part.Value.IndexOf(strForbidenPath, System.StringComparison.OrdinalIgnoreCase) != -1))
                    return false;
            }

            return true;
        }

        #endregion

    }
}
