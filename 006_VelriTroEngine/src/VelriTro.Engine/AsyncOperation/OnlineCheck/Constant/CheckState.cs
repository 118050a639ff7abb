using WelmeLio.Core;

namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Constant
{
  // Check state for a location
  public enum CheckState
  {
    /// <summary>
    /// Started is an alias of Checking and has the same value.
    /// </summary>
    Checking,
    Checked,
    Started = Checking
  }
}
