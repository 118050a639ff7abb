namespace VelriTro.Engine.Exchange.Export.Helper
{
    using System.Collections.Generic;
    using VelriTro.Engine.Exchange.Export.TargetEx;
    using VelriTro.Engine.Exchange.Model;
    using VelriTro.Storage.Contract.Interface.Storage.Relation;

    /// <summary>
    /// Represents the Exchange Helper file.
    /// </summary>
    public static class ExchangeHelper
    {
        /// <summary>
        /// Links the exchange to target.
        /// </summary>
        /// <param name="enumLinkEx">The enum link ex.</param>
        /// <param name="aTargets">The targets to export to.</param>
        public static void LinkExchangeToTarget(
            IEnumerable<LinkEx> enumLinkEx,
            params ExternalTarget[] aTargets)
        {
            // Every target gets its start hook before any link is sent, so no target sees a link
            // before it has started.
            foreach (var ext in aTargets)
            {
                ext.OnStartExport();
            }

            // Each link goes to all targets before the next link is read, so the link sequence is
            // enumerated only once.
            foreach (LinkEx linkEx in enumLinkEx)
            {
                foreach (var ext in aTargets)
                {
                    ext.OnExportLink(linkEx);
                }
            }

            foreach (var ext in aTargets)
            {
                ext.OnFinishedExport();
            }
        }
    }
}
