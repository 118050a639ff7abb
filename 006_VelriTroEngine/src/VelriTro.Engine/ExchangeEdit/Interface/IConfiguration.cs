/*
 * Cloneable exchange settings: a culture code and whether the input has a header row.
 */
using System;

namespace VelriTro.Engine.ExchangeEdit.Interface
{
  public interface IConfiguration : ICloneable
  {
    string CultureCode { get; set; }
    bool HasHeader { get; set; }
  }
}
