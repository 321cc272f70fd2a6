/*
 * A text-box grid column whose internal IsVisible flag reads the base Visible property.
 */
using System.Windows.Forms;

namespace ResultsExplorer.GridTree
{
    public class GridTreeColumn : DataGridViewColumn
    {
        public GridTreeColumn() : base(new DataGridViewTextBoxCell())
        {
        }

        internal bool IsVisible
        {
            get
            {
                return base.Visible;
            }
        }
    }
}
