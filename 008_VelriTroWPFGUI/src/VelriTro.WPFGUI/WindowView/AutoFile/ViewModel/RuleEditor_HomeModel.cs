/*
 * Home panel model whose only addition is the fixed title "Guide".
 */
namespace VelriTro.WPFGUI.WindowView.AutoFile.ViewModel;

public class RuleEditor_HomeModel : RuleEditor_BaseModel
{
    public RuleEditor_HomeModel() : base()
    {
        Title = "Guide";
    }
}
