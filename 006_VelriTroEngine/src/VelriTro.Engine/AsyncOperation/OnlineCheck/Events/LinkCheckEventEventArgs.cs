/*
 * Immutable result of checking one link, pairing the link URL with its CheckState; both values are
 * set once in the constructor and exposed read-only to whoever handles the event.
 */
using System;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Events
{
    /// <summary>Simple EventArgs object to hold a link result.</summary>
    public class LinkCheckEventEventArgs
    {
        private readonly String _strLinkURL;
        private readonly CheckState _checkState;

        public LinkCheckEventEventArgs(String strLinkURL, CheckState checkState)
        {
            _strLinkURL = strLinkURL;
            _checkState = checkState;
        }

        public String LinkURL => _strLinkURL;

        public CheckState State => _checkState;
    }
}
