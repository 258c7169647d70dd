using System.Collections;

namespace GCS.Objects.Simulation
{
	/// <summary>
	/// A thing that a Simulator steps: it determines its next state, then adopts it.
	/// </summary>
	public interface ISimulatable : IUIDOwner
	{
		Hashtable State { get; }

		void DetermineNextState();

		void AdoptNextState();
	}
}
