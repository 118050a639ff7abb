/*
 * Row sink for an edit exchange. It is opened with the destination schema and then written one Row
 * at a time against that schema. Close takes the source schema and a success flag.
 */
using System;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace VelriTro.Engine.ExchangeEdit.Interface
{
  public interface ITarget : IDisposable
  {
    void Open(IColumnCollection destSchema);
    void WriteRow(IColumnCollection destSchema, Row dataRow);
    void Close(IColumnCollection sourceSchema, bool bSuccessful);
  }
}
