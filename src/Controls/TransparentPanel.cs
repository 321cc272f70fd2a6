/*
 * A panel that sets an extra extended window style bit when created and skips painting its own
 * background.
 */
using System.Windows.Forms;

namespace ResultsExplorer.Controls
{
	public class TransparentPanel : Panel
	{
		public TransparentPanel()
		{
		}
		
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= 0x00000020;
				return cp;
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
	}
}
