/*
 * Applies filing to a link, given its location context and link context.
 */
using VelriTro.Engine.Navigation;

namespace VelriTro.Engine.Function.AutoFile.Interfaces
{
  public interface IRuleProcessor
  {
    void ApplyFilling(ContextLocation contextLocation, ContextLink contextLink);
  }
}
