/*
 * A small tool window for moving a 3D camera. The constructor builds two rows of X, Y and Z boxes,
 * fills them from the camera's current position and target, and Move writes both rows back to the
 * camera. The camera is only read at construction, so the boxes show what was typed since then,
 * not later camera moves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Irrlicht.Core;
using Irrlicht.Scene;

namespace GCS.Support
{
	/// <summary>
	/// Moves a camera: its position and the point it looks at.
	/// </summary>
	public class PositionCamera : System.Windows.Forms.Form
	{
		private ICameraSceneNode myCamera;
		/// <summary>
		/// Three boxes each, in X, Y, Z order; Show and Read both rely on that order.
		/// </summary>
		private TextBox[] txtPosition;
		private TextBox[] txtTarget;
		private Button btnMove;

		public PositionCamera(ICameraSceneNode Camera)
		{
			myCamera = Camera;
			InitializeComponent();
			Show(txtPosition, myCamera.Position);
			Show(txtTarget, myCamera.Target);
		}

		private void InitializeComponent()
		{
			txtPosition = AddRow("Position", 8);
			txtTarget = AddRow("Target", 36);
			btnMove = new Button();
			btnMove.Location = new Point(208, 64);
			btnMove.Name = "btnMove";
			btnMove.Text = "Move";
			btnMove.Click += new EventHandler(btnMove_Click);
			Controls.Add(btnMove);
			ClientSize = new Size(290, 96);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Name = "PositionCamera";
			Text = "Camera";
		}

		/// <summary>
		/// A label and X, Y, Z boxes on one row.
		/// </summary>
		private TextBox[] AddRow(string Caption, int Top)
		{
			Label label = new Label();
			label.Location = new Point(8, Top + 3);
			label.Size = new Size(56, 16);
			label.Text = Caption + ":";
			Controls.Add(label);
			TextBox[] boxes = new TextBox[3];
			for (int i = 0; i < 3; i++)
			{
				boxes[i] = new TextBox();
				// The boxes sit 72 pixels apart from x = 64: at 64, 136 and 208.
				boxes[i].Location = new Point(64 + i * 72, Top);
				boxes[i].Size = new Size(64, 21);
				// Each box is named after its row and axis, e.g. "txtPositionY".
				boxes[i].Name = "txt" + Caption + "XYZ"[i];
				Controls.Add(boxes[i]);
			}
			return boxes;
		}

		private static void Show(TextBox[] Boxes, Vector3D Value)
		{
			Boxes[0].Text = Value.X.ToString();
			Boxes[1].Text = Value.Y.ToString();
			Boxes[2].Text = Value.Z.ToString();
		}

		private static Vector3D Read(TextBox[] Boxes)
		{
			// Convert.ToSingle parses with the current culture, the same one ToString used in
			// Show, so shown values read back unchanged; text that is not a number throws
			// FormatException.
			return new Vector3D(Convert.ToSingle(Boxes[0].Text), Convert.ToSingle(Boxes[1].Text), Convert.ToSingle(Boxes[2].Text));
		}

		private void btnMove_Click(object sender, EventArgs e)
		{
			// Position is set before Target is read, so a bad target box leaves the new position
			// applied and the old target in place.
			myCamera.Position = Read(txtPosition);
			myCamera.Target = Read(txtTarget);
		}
	}
}
