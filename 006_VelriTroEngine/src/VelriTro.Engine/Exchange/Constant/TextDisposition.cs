namespace VelriTro.Engine.Exchange.Constant
{
  public enum TextDisposition
  {
    Unknown,
    Text,
    TextLine,
    HTML
  }
}
