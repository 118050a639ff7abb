namespace VelriTro.Engine.ExchangeEdit.Shared
{
    using System;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
    using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
    using VelriTro.Engine.ExchangeEdit.Interface;

    /// <summary>
    /// Base of the table targets of an adaptor: disposing a target that was not closed closes it as unsuccessful.
    /// </summary>
    public abstract class TargetBase : ITarget
    {
        private bool _bDisposed;

        public abstract void Open(IColumnCollection destSchema);

        public abstract void WriteRow(IColumnCollection destSchema, Row dataRow);

        public abstract void Close(IColumnCollection sourceSchema, bool bSuccessful);

        public void Dispose()
        {
            this.DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed && bDisposing)
            {
                this.Close(null, false);
            }

            _bDisposed = true;
        }
    }
}
