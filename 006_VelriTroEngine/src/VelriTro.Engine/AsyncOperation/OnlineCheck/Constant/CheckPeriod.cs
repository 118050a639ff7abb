/*
 * Check period values. None and Daily are aliases that equal Always and BetweenTimes.
 */
namespace VelriTro.Engine.AsyncOperation.OnlineCheck.Constant
{
  public enum CheckPeriod
  {
    Always,
    BetweenTimes,
    None = Always,
    Daily = BetweenTimes
  }
}
