namespace VelriTro.Engine.Exchange
{
  public enum ExportFormat
  {
    HTML,
    HTMLNetScape,
    XML,
    VelriTro,
    CSV,
    Content
  }

  public enum ExportSource
  {
    Document,
    Selection,
    View,
    Folder,
    Tags,
    Construct
  }

  public enum ExportTarget
  {
    Clipboard,
    File
  }

  public enum ImportSource
  {
    Clipboard,
    WebPage,
    File,
    Directory,
    Outlook,
    Favorites,
    Firefox,
    Chrome,
    Edge,
    Brave,
    Vivaldi
  }

  public enum PathType
  {
    Unknown,
    WEBPage,
    Directory,
    File,
    FileExchange
  }
}
