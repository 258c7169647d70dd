using System;
using System.Collections;
using LuaInterface;

namespace GCS.Objects.Simulation
{
	/// <summary>
	/// Scripted Simulatables are the the usable Simulatables, because they look in their Actions ArrayList to find 
	/// commands.
	/// </summary>
	public class ScriptedSimulatable : BaseSimulatable
	{
		public ArrayList Actions;
		public Queue ActionQueue;
		private Type myType;

		public ScriptedSimulatable(Simulator World) : base(World)
		{
			capabilities.Add("scripted");
			Actions = new ArrayList();
			ActionQueue = new Queue();
			mySimulator = World;
		}

		public ScriptedSimulatable()
		{
			capabilities.Add("scripted");
			Actions = new ArrayList();
			ActionQueue = new Queue();
		}

		public override void DetermineNextState()
		{
			myNewState = (Hashtable)myState.Clone();
			RunScripts();
		}

		public void RunScripts()
		{
			// Queued actions run first, in FIFO order, and stepscript runs last. Each one sees the
			// myNewState left by the one before.
			while (ActionQueue.Count > 0)
			{
				string item = (string)ActionQueue.Dequeue();
				RunAction(item);
			}
			// stepscript runs only if it is listed in Actions.
			if (Actions.Contains("stepscript"))
			{
				RunAction("stepscript");
			}
		}

		public void QueueAction(string ActionName)
		{
			ActionQueue.Enqueue(ActionName);
		}

		protected virtual void RunAction(string ActionName)
		{
			// A new interpreter is created for each action and disposed at its end, so no Lua
			// globals survive between actions or steps.
			Lua lua = new Lua();
			lua.OpenBaseLib();
			lua.OpenMathLib();
			lua["myState"] = myState;
			lua["myNewState"] = myNewState;
			lua["myWorld"] = mySimulator;
			lua["mySelf"] = this;
			// The action must be listed and its state value names the script file. For example,
			// directory "Objects3d/crate/" with "open"="open.lua" runs "Objects3d/crate/open.lua".
			// Unknown names do nothing.
			if (Actions.Contains(ActionName) && myState.ContainsKey(ActionName))
			{
				lua.DoFile((string)myState["directory"] + (string)myState[ActionName]);
				// Throws InvalidCastException if the script replaced myNewState with something
				// other than a Hashtable.
				myNewState = (Hashtable)lua["myNewState"];
			}
			lua.Dispose();
		}
	}
}
