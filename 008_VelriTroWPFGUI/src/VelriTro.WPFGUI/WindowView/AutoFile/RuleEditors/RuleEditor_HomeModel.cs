/*
 * View model for the guide panel, which carries only its title.
 */
namespace VelriTro.WPFGUI.WindowView.AutoFile.RuleEditors;

public class RuleEditor_HomeModel : RuleEditor_BaseModel
{
    public RuleEditor_HomeModel()
    {
        Title = "Guide";
    }
}
