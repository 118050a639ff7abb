/*
 * Row source for an edit exchange. OpenSchema returns the columns, and FetchRowText returns one
 * row as a list of cell texts. Size and Position are given as long values.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;

namespace VelriTro.Engine.ExchangeEdit.Interface
{
  public interface ISource : IDisposable
  {
    long Size { get; }
    long Position { get; }
    ColumnCollection OpenSchema();
    List<string> FetchRowText();
    void Close();
  }

}
