using System.Windows.Forms;

namespace GCS.Objects.Simulation
{
	/// <summary>
	/// A scripted simulatable drawn as a sprite on a 2D grid.
	/// </summary>
	public class Simulatable2d : ScriptedSimulatable
	{
		private Simulator2d myWorld;
		public PictureBox picSprite = new PictureBox();

		public Simulatable2d(Simulator2d World) : base(World)
		{
			myWorld = World;
			capabilities.Add("2d");
		}

		/// <summary>
		/// Moves to a free cell; throws if it is off the grid or taken.
		/// </summary>
		public void PopTo(int X, int Y)
		{
			myWorld.PlaceAt(this, X, Y);
		}

		/// <summary>
		/// The sprite image's path, relative to "directory".
		/// </summary>
		public string Sprite
		{
			get
			{
				return (string)myState["directory"] + (string)myState["sprite"];
			}
		}
	}
}
