using System;
using System.Windows.Forms;

namespace GCS.UI
{
	/// <summary>
	/// The toolkit's window.
	/// </summary>
	public class GrammarWindow : System.Windows.Forms.Form
	{
		public GrammarWindow()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Name = "GrammarWindow";
			this.Text = "Grammar induction";
			this.ResumeLayout(false);
		}
	}
}
