/*
 * A plain data holder with three string properties: source, location and text.
 */
namespace VelriTro.Engine.Actions.Update.Construct.Model
{
    public class BrowserLink
    {
        public string source { get; set; }
        public string location { get; set; }
        public string text { get; set; }
    }
}
