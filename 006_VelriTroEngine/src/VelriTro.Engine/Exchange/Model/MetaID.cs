/*
 * Identifiers for link metadata fields in an exchange, with Unknown as the last value.
 */
namespace VelriTro.Engine.Exchange.Model
{
  public enum MetaID
  {
    Source,
    SiteDescription,
    SiteRating,
    PageDescription,
    PageRating,
    PageExpires,
    PageLastClick,
    PageNote,
    PageNoteSecret,
    PageContent,
    Unknown
  }
}
