using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GCS.Objects;
using GCS.Objects.Resources;
using GCS.Objects.Simulation;
using Irrlicht.Core;
using Xunit;

namespace Tests.B
{
	/// <summary>
	/// The rules that the windows rest on: the two phases of a step, ID reuse, typing from a resource,
	/// and what fits where.
	/// </summary>
	[Collection(SimFolder.Name)]
	public class RuleTests
	{
		/// <summary>
		/// Sets "n" to the other one's "n" plus one.
		/// </summary>
		private class Follower : BaseSimulatable
		{
			public Follower Other;

			public Follower(Simulator world, int n) : base(world)
			{
				State["n"] = n;
			}

			public override void DetermineNextState()
			{
				base.DetermineNextState();
				NextState["n"] = (int)Other.State["n"] + 1;
			}
		}

		[Fact]
		public void AStepDeterminesEveryNextStateBeforeAnyIsAdopted()
		{
			Simulator world = new Simulator();
			Follower a = new Follower(world, 0);
			Follower b = new Follower(world, 10);
			a.Other = b;
			b.Other = a;
			world.Step();
			Assert.Equal(11, a.State["n"]);
			Assert.Equal(1, b.State["n"]);
		}

		[Fact]
		public void FreedIDsAreReusedOldestFirstThenNumbersGoOnPastTakenOnes()
		{
			IDNamespace ids = new IDNamespace();
			BaseSimulatable owner = new BaseSimulatable();
			// Kept, since a UID frees its ID when it is finalized.
			List<UID> uids = new List<UID>();
			Func<string, string> take = suggested =>
			{
				uids.Add(suggested == null ? new UID(ids, owner) : new UID(ids, owner, suggested));
				return uids.Last().ID;
			};
			Assert.Equal(new[] { "0", "1", "2" }, new[] { take(null), take(null), take(null) });
			ids.Free("1");
			ids.Free("0");
			Assert.Equal("1", take(null));
			Assert.Equal("0", take(null));
			Assert.Equal("4", take("4"));
			// A taken suggestion falls back to the next free number, which then skips the taken 4.
			Assert.Equal("3", take("4"));
			Assert.Equal("5", take(null));
			Assert.False(uids[2].SetID("5"));
			Assert.Equal("2", uids[2].ID);
			Assert.True(uids[2].SetID("x"));
			Assert.Same(owner, ids.LookupByID("x"));
			Assert.Null(ids.LookupByID("2"));
			Assert.Equal("2", take(null));
		}

		[Fact]
		public void AResourceTypesAThingAndARepeatedIDGetsAnotherOne()
		{
			ResourceManager resources = new ResourceManager("Objects");
			resources.SearchDirectory("Objects3d");
			Resource crate = (Resource)resources.Namespace.LookupByID("crate");
			ScriptedSimulatable thing = new ScriptedSimulatable();
			thing.State["age"] = 9;
			crate.Type(thing);
			Assert.Equal("0", thing.State["age"]);
			Assert.Equal("crate.obj", thing.State["mesh"]);
			Assert.Equal("crate", thing.State["objecttype"]);
			Assert.Equal("Objects3d/crate/", thing.State["directory"]);
			Assert.Equal(new[] { "stepscript", "open" }, thing.Actions.Cast<string>());

			resources.SearchDirectory("Objects3d");
			Assert.Equal(4, resources.Namespace.Items.Count);
			Assert.Equal(2, resources.Namespace.IDArray.Cast<Resource>().Count(r => r.Description == crate.Description));
		}

		[Fact]
		public void AThingWhoseMeshIsMissingIsNotBuilt()
		{
			string folder = Path.Combine(Path.GetTempPath(), "gcs-sim-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "nomesh.xml"), "<object id=\"nomesh\" type=\"Simulatable3d\"><description/>"
				+ "<attributes><attribute name=\"mesh\" value=\"missing.obj\" /></attributes></object>");
			ResourceManager resources = new ResourceManager("Objects");
			resources.SearchDirectory(folder);
			Simulator3d sim = new Simulator3d();
			Exception error = Assert.Throws<Exception>(() => new Simulatable3d(sim, (Resource)resources.Namespace.LookupByID("nomesh")));
			Assert.Equal("Mesh Not Found!", error.Message);
			Assert.Empty(sim.Simulatables.Items);
			// The next thing takes the ID freed with it, and keeps it once the failed one is collected.
			resources.SearchDirectory("Objects3d");
			Simulatable3d crate = new Simulatable3d(sim, (Resource)resources.Namespace.LookupByID("crate"));
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.Same(crate, sim.Simulatables.LookupByID("0"));
			sim.Step();
			sim.View.CloseDevice();
			Directory.Delete(folder, true);
		}

		[Fact]
		public void AStepsInterpretersAreClosedWhenItsActionsEnd()
		{
			Simulator world = new Simulator();
			ResourceManager resources = new ResourceManager("Objects");
			resources.SearchDirectory("Objects3d");
			ScriptedSimulatable crate = new ScriptedSimulatable(world);
			((Resource)resources.Namespace.LookupByID("crate")).Type(crate);
			crate.QueueAction("open");
			WeakReference stepped = Step(world, crate);
			Assert.Equal("yes", crate.State["opened"]);
			Assert.Equal(1L, Convert.ToInt64(crate.State["age"]));
			// The state that the step replaced was given to the action's and the step script's
			// interpreters alone: once they are closed, nothing holds it.
			GC.Collect();
			Assert.False(stepped.IsAlive);
		}

		private static WeakReference Step(Simulator world, BaseSimulatable thing)
		{
			WeakReference state = new WeakReference(thing.State);
			world.Step();
			return state;
		}

		[Fact]
		public void AThingFitsWhereNoOtherNodeIsInTheWay()
		{
			Simulator3d sim = new Simulator3d();
			ResourceManager resources = new ResourceManager("Objects");
			resources.SearchDirectory("Objects3d");
			Resource crate = (Resource)resources.Namespace.LookupByID("crate");
			Simulatable3d fixedOne = new Simulatable3d(sim, crate);
			Simulatable3d moving = new Simulatable3d(sim, crate);
			Assert.True(sim.PlaceAt(moving, new Vector3D(5, 5, 5)));
			// Its own node is never in its way.
			Assert.True(sim.WillFit(new Vector3D(5, 5, 5.5F), moving));
			Assert.False(sim.WillFit(new Vector3D(0.9F, -0.9F, 0), moving));
			Assert.True(sim.WillFit(new Vector3D(1, 0, 0), moving));
			fixedOne.Node.Scale = new Vector3D(3, 3, 3);
			Assert.False(sim.WillFit(new Vector3D(1.9F, 0, 0), moving));
			Assert.False(sim.PlaceAt(moving, new Vector3D(1.9F, 0, 0)));
			WindowTests.AssertAt(moving, 5, 5, 5);
			sim.View.CloseDevice();
		}
	}
}
