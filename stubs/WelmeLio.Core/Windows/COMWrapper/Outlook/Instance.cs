// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
// Stand-in for a Windows host: the maker's COM wrapper drives an installed Outlook; this replacement has no
// Outlook to talk to, so it reports Outlook as not available and opening it throws OutlookNotAvailableException.
using System;
using System.Collections.Generic;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>Thrown when Outlook is asked for but is not available on this host.</summary>
    public class OutlookNotAvailableException : InvalidOperationException
    {
        public OutlookNotAvailableException()
            : base("Microsoft Outlook is not available: importing from Outlook needs Outlook installed on a Windows host.")
        {
        }
    }

    /// <summary>Entry point to Outlook.</summary>
    public static class Instance
    {
        /// <summary>Whether Outlook can be opened here: never, on this stand-in.</summary>
        public static bool IsAvailable()
        {
            return false;
        }

        /// <summary>Opens Outlook; throws OutlookNotAvailableException as Outlook is not available.</summary>
        public static Application Create()
        {
            throw new OutlookNotAvailableException();
        }
    }

    /// <summary>Format of a mail body.</summary>
    public enum OlBodyFormat
    {
        olFormatUnspecified = 0,
        olFormatPlain = 1,
        olFormatHTML = 2,
        olFormatRichText = 3
    }

    /// <summary>A running Outlook (never created by this stand-in).</summary>
    public sealed class Application : IDisposable
    {
        private Application()
        {
        }

        public NameSpace GetNamespace(string strType)
        {
            throw new OutlookNotAvailableException();
        }

        public MAPIFolder FolderFromPath(string strFolderPath)
        {
            throw new OutlookNotAvailableException();
        }

        void IDisposable.Dispose()
        {
        }
    }

    /// <summary>An Outlook namespace such as "MAPI" (never created by this stand-in).</summary>
    public sealed class NameSpace : IDisposable
    {
        private NameSpace()
        {
        }

        /// <summary>Outlook's folder picker: the folder chosen, or null when cancelled.</summary>
        public MAPIFolder PickFolder()
        {
            throw new OutlookNotAvailableException();
        }

        void IDisposable.Dispose()
        {
        }
    }

    /// <summary>An Outlook folder (never created by this stand-in).</summary>
    public sealed class MAPIFolder
    {
        private MAPIFolder()
        {
        }

        public string Name
        {
            get { throw new OutlookNotAvailableException(); }
        }

        /// <summary>The folder's path ("\\Mailbox\Inbox"), as FolderFromPath takes it.</summary>
        public string FolderPath
        {
            get { throw new OutlookNotAvailableException(); }
        }

        public IEnumerable<MailItem> IterateMailItems()
        {
            throw new OutlookNotAvailableException();
        }

        public IEnumerable<MAPIFolder> IterateSubFolders()
        {
            throw new OutlookNotAvailableException();
        }
    }

    /// <summary>An Outlook mail (never created by this stand-in).</summary>
    public sealed class MailItem
    {
        private MailItem()
        {
        }

        public string Subject
        {
            get { throw new OutlookNotAvailableException(); }
        }

        public OlBodyFormat BodyFormat
        {
            get { throw new OutlookNotAvailableException(); }
        }

        public string HTMLBody
        {
            get { throw new OutlookNotAvailableException(); }
        }

        public string Body
        {
            get { throw new OutlookNotAvailableException(); }
        }
    }
}
