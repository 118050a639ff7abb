/*
 * Settings for delimited text: field opening, closing and separating strings, an escape character,
 * and quoting and header-row flags.
 */
namespace VelriTro.WPFGUI.WindowView.ImportText.ConfigEditor.Interface
{
   public interface IDelimeterDescriptor
      {
      string FieldOpen { get; set; }
      string FieldClose { get; set; }
      string FieldSeparate { get; set; }
      string EscapeCharacter { get; set; }
      bool AlwaysSurround { get; set; }
      bool FirstRowHeader { get; set; }
      }
}
