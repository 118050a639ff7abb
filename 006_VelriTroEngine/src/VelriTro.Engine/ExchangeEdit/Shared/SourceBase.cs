/*
 * Abstract base for the table sources of an adaptor: subclasses supply the size, the position, the
 * schema, the row reading and Close, and this class turns Dispose into a single call to Close.
 */
namespace VelriTro.Engine.ExchangeEdit.Shared
{
    using System;
    using System.Collections.Generic;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
    using VelriTro.Engine.ExchangeEdit.Interface;

    /// <summary>
    /// Base of the table sources of an adaptor: disposing closes the source once.
    /// </summary>
    public abstract class SourceBase : ISource
    {
        private bool _bDisposed;

        public abstract long Size { get; }

        public abstract long Position { get; }

        public abstract ColumnCollection OpenSchema();

        public abstract List<string> FetchRowText();

        public abstract void Close();

        public void Dispose()
        {
            this.DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Close runs only on the first disposing call; later calls only set the flag again, so a
        /// source is never closed twice through Dispose.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed && bDisposing)
            {
                this.Close();
            }

            _bDisposed = true;
        }
    }
}
