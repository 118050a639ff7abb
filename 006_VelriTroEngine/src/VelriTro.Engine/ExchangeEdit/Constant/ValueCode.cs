/*
 * String keys for a text encoding value and a lines-skipped value.
 */
namespace VelriTro.Engine.ExchangeEdit.Constant
{
  public static class ValueCode
  {
    public const string TextEncoding = "Text-Encoding";
    public const string LinesSkipped = "Lines-Skipped";
  }
}
