/*
 * Carries the outcome of checking one feed location, pairing the feed URL with its CheckState;
 * both are fixed in the constructor and only read afterwards.
 */
using System;
using VelriTro.Engine.AsyncOperation.OnlineCheck.Constant;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Events
{
    public class ActiveLocationCheckEventEventArgs
    {
        private readonly String _strFeedURL;
        private readonly CheckState _checkState;

        public ActiveLocationCheckEventEventArgs(String strFeedURL, CheckState checkState)
        {
            _strFeedURL = strFeedURL;
            _checkState = checkState;
        }

        public String FeedURL => _strFeedURL;

        public CheckState State => _checkState;
    }
}
