namespace VelriTro.Engine.Exchange.Constant
{
  /// <summary>
  /// UrlList shares the value of TextLine, so the two compare equal and a switch may list only one
  /// of them.
  /// </summary>
  public enum TextDisposition
  {
    Unknown,
    Text,
    TextLine,
    HTML,
    InsertCursorEnd,
    // A list of URLs, one a line
    UrlList = TextLine
  }
}
