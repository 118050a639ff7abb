namespace VelriTro.WPFGUI.Messages {
    /// <summary>WPFGUI/Specialised message/Event for initiating references to see if there have been any changes</summary>
    public class MsgRefreshBrowsers {
        /// <summary>
        /// Carries no data; the message type alone is the signal.
        /// </summary>
        public MsgRefreshBrowsers() {
        }
    }
}
