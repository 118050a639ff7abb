// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System.Collections;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages
{
    /// <summary>Shows the user a message.</summary>
    public class MsgShowMessage
    {
        /// <summary>The message's title.</summary>
        public string Name { get; set; }

        public string Message { get; set; }
    }

    /// <summary>Asks the user to confirm an action (yes / no, and cancel when ShowCancel).</summary>
    public class MsgActionConfirmSingle
    {
        /// <summary>The question's title.</summary>
        public string Name { get; set; }

        public string Message { get; set; }

        public bool ShowCancel { get; set; }

        /// <summary>Set by the handler: the user said yes.</summary>
        public bool Proceed { get; set; }

        /// <summary>Set by the handler: the user cancelled (neither yes nor no).</summary>
        public bool Cancelled { get; set; }
    }

    /// <summary>Asks the user to confirm an action on the items listed.</summary>
    public class MsgActionConfirmMultiple
    {
        /// <summary>The question's title.</summary>
        public string Name { get; set; }

        public string Message { get; set; }

        /// <summary>The items the action is on, shown as text.</summary>
        public IEnumerable Items { get; set; }

        /// <summary>Set by the handler: the user said yes.</summary>
        public bool Proceed { get; set; }
    }
}
