using Irrlicht.Core;

namespace GCS.Objects.Simulation
{
	/// <summary>
	/// A 3D simulatable that falls under a constant gravity while the place below it fits, and rests
	/// when it does not.
	/// </summary>
	public class PhysicsSimulatable : Simulatable3d
	{
		/// <summary>
		/// How far it falls in a step: less than a unit node, so it cannot pass through one.
		/// </summary>
		public const float Gravity = 0.5F;

		public PhysicsSimulatable(Simulator3d World, Resources.Resource Type) : base(World, Type)
		{
		}

		public override void DetermineNextState()
		{
			base.DetermineNextState();
			Vector3D below = new Vector3D(Location.X, Location.Y - Gravity, Location.Z);
			if (WillFit(below))
			{
				myNewState["ylocation"] = below.Y;
			}
		}
	}
}
