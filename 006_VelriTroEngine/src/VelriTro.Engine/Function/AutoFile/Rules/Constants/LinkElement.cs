/*
 * Flags for the parts of a link a rule can test, one bit each, so Title plus URL combine to 3.
 */
using System;

namespace VelriTro.Engine.Function.AutoFile.Rules.Constants
{
  [Flags]
  public enum LinkElement
  {
    None = 0,
    Title = 1 << 0,
    URL = 1 << 1,
    Description = 1 << 2,
    Content = 1 << 3
  }
}
