using System;

namespace GCS.Objects.Simulation
{
	/// <summary>
	/// A simulator on a flat grid of cells, one simulatable a cell.
	/// </summary>
	public class Simulator2d : Simulator
	{
		private Simulatable2d[,] mySpace;

		public Simulator2d(int Width, int Height)
		{
			mySpace = new Simulatable2d[Width, Height];
		}

		/// <summary>
		/// Refills the grid from the simulatables' locations.
		/// </summary>
		public void RebuildSpace()
		{
			Array.Clear(mySpace, 0, mySpace.Length);
			foreach (object owner in Simulatables.IDArray)
			{
				Simulatable2d thing = owner as Simulatable2d;
				if (thing != null && thing.State["xlocation"] != null && IsFree((int)thing.State["xlocation"], (int)thing.State["ylocation"]))
				{
					mySpace[(int)thing.State["xlocation"], (int)thing.State["ylocation"]] = thing;
				}
			}
		}

		/// <summary>
		/// Moves a simulatable to a free cell; throws if the cell is off the grid or taken.
		/// </summary>
		public void PlaceAt(Simulatable2d Thing, int X, int Y)
		{
			if (!IsFree(X, Y))
			{
				throw new ArgumentException("(" + X + "," + Y + ") is off the grid or taken");
			}
			if (Thing.State["xlocation"] != null)
			{
				mySpace[(int)Thing.State["xlocation"], (int)Thing.State["ylocation"]] = null;
			}
			mySpace[X, Y] = Thing;
			Thing.State["xlocation"] = X;
			Thing.State["ylocation"] = Y;
		}

		private bool IsFree(int X, int Y)
		{
			return X >= 0 && Y >= 0 && X < mySpace.GetLength(0) && Y < mySpace.GetLength(1) && mySpace[X, Y] == null;
		}
	}
}
