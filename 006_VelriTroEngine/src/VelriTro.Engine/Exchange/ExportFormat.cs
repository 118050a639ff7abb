namespace VelriTro.Engine.Exchange
{
  /// <summary>
  /// Every name after ExportChrome is an alias that shares a value with an earlier member. A switch
  /// may list only one of each pair, and ToString may give either name.
  /// </summary>
  public enum ExportFormat
  {
    HTML,
    HTMLNetScape,
    XML,
    VelriTro,
    CSV,
    Content,
    Clipboard,
    ExportChrome,
    Xml = XML,
    Csv = CSV,
    Exchange = VelriTro,
    Bookmark = HTMLNetScape,
    // The export window's two other HTML-file formats: with the folder tree and tags (HTML), and bare (page content)
    XmlCrossRef = HTML,
    AnchorText = Content
  }

  /// <summary>
  /// Tag and LinkerCollection are aliases of Tags and Document.
  /// </summary>
  public enum ExportSource
  {
    Document,
    Selection,
    View,
    Folder,
    Tags,
    Construct,
    LandingZone,
    Tag = Tags,
    LinkerCollection = Document
  }

  public enum ExportTarget
  {
    Clipboard,
    File,
    // A null target path: the export goes to a text buffer that is put on the clipboard
    Window = Clipboard
  }

  /// <summary>
  /// Favourites, Google and SingleFile share values with earlier members, so they cannot be told
  /// apart at run time.
  /// </summary>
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
    Vivaldi,
    ClipboardText,
    FileText,
    Favourites = Favorites,
    Google = Chrome,
    SingleFile = File
  }

  /// <summary>
  /// None and URL are aliases of Unknown and WEBPage.
  /// </summary>
  public enum PathType
  {
    Unknown,
    WEBPage,
    Directory,
    File,
    FileExchange,
    None = Unknown,
    URL = WEBPage
  }
}
