/*
 * Read-only site identity: a numeric SiteID together with its path string.
 */
namespace VelriTro.Storage.Contract.Interface.Common
{
    public interface ISiteID
    {
        long SiteID { get; }

        string SitePath { get; }
    }
}
