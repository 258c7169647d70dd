/*
 * Mutable X/Y integer pair, serializable so that CellRule, which holds it in fields, can be
 * serialized.
 */
using System;

namespace GCS
{
	[Serializable]
	public class Coordinates
	{
		private int x , y;

		public int X
		{
			get { return x; }
			set { x = value; }
		}

		public int Y
		{
			get { return y; }
			set { y = value; }
		}

		public Coordinates(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
