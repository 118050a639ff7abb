namespace VelriTro.WPFGUI.Messages {
    using WelmeLio.Core.WEB.Common.MIMETypes;
    using VelriTro.Storage.Contract.Interface.Common;

    /// <summary>WPFGUI/Specialised message/Event for change in selected links</summary>
    public class MsgSelectedLinksChanged {
        /// <summary>
        /// These messages carry no payload; only the type tells receivers what changed.
        /// </summary>
        public MsgSelectedLinksChanged () {
        }
    }

    /// <summary>WPFGUI/Specialised message/Event for change in source filter</summary>
    public class MsgSourceFilterChanged {
        public MsgSourceFilterChanged() {
        }
    }

    /// <summary>WPFGUI/Specialised message/Event for change in source selector</summary>
    public class MsgSourceSelectorChanged {
        public MsgSourceSelectorChanged() {
        }
    }
}
