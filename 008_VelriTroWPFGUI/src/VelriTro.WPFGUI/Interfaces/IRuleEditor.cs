/*
 * Editor contract exposing the Rule_Base rule it edits.
 */
using VelriTro.Engine.Function.AutoFile.Rules.Shared;


namespace VelriTro.WPFGUI.Interfaces
{
    public interface IRuleEditor
    {
        Rule_Base Rule { get; }
    }
}
