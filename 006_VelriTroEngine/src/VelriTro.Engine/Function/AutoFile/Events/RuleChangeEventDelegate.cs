/*
 * Handler signature for rule change events, with an AutoFiler as sender.
 */
namespace VelriTro.Engine.Function.AutoFile.Events
{
  public delegate void RuleChangeEventDelegate(AutoFiler sender, RuleChangeEventArgs args);
}
