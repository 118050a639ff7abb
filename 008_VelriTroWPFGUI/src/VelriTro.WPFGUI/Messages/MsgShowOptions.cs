/*
 * A message naming which options page to show first and, optionally, the document whose settings
 * are involved. The parameterless constructor starts on the document settings page, and Document
 * stays null unless a constructor supplies it.
 */
namespace VelriTro.WPFGUI.Messages {
    using VelriTro.Engine.Document;
    using VelriTro.WPFGUI.WindowView.Options.Constants;

    /// <summary>WPFGUI/Specialised message/Provides start page and document information for showing the options</summary>
    public class MsgShowOptions {
        public MsgShowOptions() {

            this.StartPage = OptionPage.Doc_Settings;
            this.Document = null;
        }

        public MsgShowOptions(OptionPage optionPage) {
            this.StartPage = optionPage;
            this.Document = null;
        }

        public MsgShowOptions(OptionPage optionPage, VelriTroDocument document) {
            this.StartPage = optionPage;
            this.Document = document;
        }

        public VelriTroDocument Document { get; set; }

        public OptionPage StartPage { get; set; }
    }
}
