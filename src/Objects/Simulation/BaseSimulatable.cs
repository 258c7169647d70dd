using System.Collections;

namespace GCS.Objects.Simulation
{
	/// <summary>
	/// BaseSimulatable provides State, a Hashtable of objects that define what the thing is and what new things need to know.
	/// It also provides the bare minimum required to be part of the Simulation.
	/// </summary>
	public class BaseSimulatable : ISimulatable, IUIDOwner
	{
		protected Hashtable myState;
		protected Hashtable myNewState;
		protected UID myUID;
		public ArrayList capabilities;
		protected Simulator mySimulator;

		public BaseSimulatable(Simulator World)
		{
			capabilities = new ArrayList();
			// Registration happens before myState exists, so State is still null while World.Add
			// runs.
			AddToWorld(World);
			myState = new Hashtable();
			capabilities.Add("base");
		}

		/// <summary>
		/// myUID and mySimulator stay null until AddToWorld is called.
		/// </summary>
		public BaseSimulatable()
		{
			capabilities = new ArrayList();
			myState = new Hashtable();
			capabilities.Add("base");
		}

		public virtual void AddToWorld(Simulator World)
		{
			mySimulator = World;
			myUID = World.Add(this);
		}

		/// <summary>
		/// Inheritents of this should do something with their state during this
		/// phase.
		/// </summary>
		public virtual void DetermineNextState()
		{
			// Shallow clone: keys can be reassigned in the next state without touching the current
			// one, but the value objects are shared.
			myNewState = (Hashtable)myState.Clone();
		}

		/// <summary>
		/// Sets the next state to the current state.
		/// </summary>
		public virtual void AdoptNextState()
		{
			// NextState is null until the first DetermineNextState, so adopting before that
			// throws. Cloning keeps later writes to NextState out of State.
			myState = (Hashtable)myNewState.Clone();
		}

		public Hashtable State
		{
			get
			{
				return myState;
			}
		}

		public Hashtable NextState
		{
			get
			{
				return myNewState;
			}
		}

		public UID ID
		{
			get
			{
				return myUID;
			}
		}
	}
}
