namespace GCS.Objects.Simulation
{
	/// <summary>
	/// Holds the simulatables and steps them together.
	/// </summary>
	public class Simulator
	{
		private IDNamespace mySimulatables = new IDNamespace();

		/// <summary>
		/// Registers a simulatable and gives it its ID.
		/// </summary>
		public UID Add(ISimulatable Simulatable)
		{
			return new UID(mySimulatables, Simulatable);
		}

		public void Remove(ISimulatable Simulatable)
		{
			mySimulatables.Free(Simulatable.ID.ID);
		}

		/// <summary>
		/// Every simulatable determines its next state from the current ones, then every one adopts
		/// it. A snapshot of the owners is stepped, so scripts may add simulatables.
		/// </summary>
		public virtual void Step()
		{
			System.Collections.ArrayList all = mySimulatables.IDArray;
			foreach (ISimulatable simulatable in all)
			{
				simulatable.DetermineNextState();
			}
			foreach (ISimulatable simulatable in all)
			{
				simulatable.AdoptNextState();
			}
		}

		/// <summary>
		/// The simulatables, keyed by ID.
		/// </summary>
		public IDNamespace Simulatables
		{
			get
			{
				return mySimulatables;
			}
		}
	}
}
