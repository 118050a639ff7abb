/*
 * Immutable pairing of a target column name with an optional index, both fixed when it is
 * constructed.
 */
namespace VelriTro.WPFGUI.WindowView.ImportText.Model
{
    public class ColumnTarget
    {
        private readonly string _name;
        private readonly int? _index;

        public ColumnTarget(string strName, int? index)
        {
            _name  = strName;
            _index = index;
        }

        public string Name  => _name;
        public int? Index => _index;
    }
}
