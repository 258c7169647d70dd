/*
 * Drives frm3d and the windows it opens through their controls, as a user would. Each test starts
 * the form and simulator with SimFolder.Start, sets list selections and text boxes, clicks buttons
 * with PerformClick, and checks the simulator's items, their state and their scene nodes. A fresh
 * simulator numbers its items 0, 1, 2 in the order they are added, so Item looks them up by those
 * strings. Every test closes its form and the view's device before it returns.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GCS;
using GCS.Objects.Simulation;
using GCS.Support;
using Irrlicht.Core;
using Xunit;

namespace Tests.B
{
	/// <summary>
	/// frm3d and the windows it opens, started as GCSMain.Main starts them.
	/// </summary>
	[Collection(SimFolder.Name)]
	public class WindowTests
	{
		[Fact]
		public void TypesAreListedAndTheChosenOnesDescriptionShows()
		{
			frm3d form = SimFolder.Start(out Simulator3d sim);
			ListBox types = SimFolder.Find<ListBox>(form, "lstTypes");
			// Sorted before comparing, so only the set of types found under Objects3d is checked,
			// not the order the list box shows them in.
			Assert.Equal(new[] { "ball", "crate" }, types.Items.Cast<string>().OrderBy(t => t));
			types.SelectedItem = "ball";
			Assert.StartsWith("A ball.", SimFolder.Find<TextBox>(form, "txtDescription").Text);
			Close(form, sim);
		}

		[Fact]
		public void ItemsAreAddedAtXYZButNotWarpedToAnOccupiedPlace()
		{
			frm3d form = SimFolder.Start(out Simulator3d sim);
			SimFolder.Add(form, "crate", "1", "2", "3");
			SimFolder.Add(form, "ball", "4", "0", "-2");
			// This is half a unit above the first crate. RuleTests shows crates a whole unit apart
			// fit and 0.9 apart do not, so this one is added as item 2 but not moved to x, y, z.
			SimFolder.Add(form, "crate", "1", "2.5", "3");
			AssertAt(Item(sim, "0"), 1, 2, 3);
			AssertAt(Item(sim, "1"), 4, 0, -2);
			// The third stays where its type puts a new item.
			AssertAt(Item(sim, "2"), 0, 0, 0);
			Close(form, sim);
		}

		[Fact]
		public void APhysicalItemFallsStepByStepAndRestsOnWhatIsBelow()
		{
			frm3d form = SimFolder.Start(out Simulator3d sim);
			SimFolder.Add(form, "crate", "0", "0", "3");
			// Added with button1, which the next line checks yields a PhysicsSimulatable.
			SimFolder.Add(form, "ball", "0", "3", "3", "button1");
			Simulatable3d ball = Item(sim, "1");
			Assert.IsType<PhysicsSimulatable>(ball);
			// Each step lowers the ball half a unit from y 3, to 2.5, 2, 1.5 and 1. At 1 it sits a
			// whole unit above the crate at y 0, and another drop would overlap it, so the last
			// three steps leave it there.
			foreach (float y in new[] { 2.5F, 2F, 1.5F, 1F, 1F, 1F })
			{
				SimFolder.Find<Button>(form, "btnStep").PerformClick();
				AssertAt(ball, 0, y, 3);
			}
			Close(form, sim);
		}

		[Fact]
		public void WithoutANumberInXYZOrATypeNothingIsAddedAndTheStatusBarSaysWhy()
		{
			frm3d form = SimFolder.Start(out Simulator3d sim);
			StatusBar status = SimFolder.Find<StatusBar>(form, "stbStatus");
			string[] buttons = { "btnAdd", "button1" };
			foreach (string button in buttons)
			{
				// The placeholders X, Y and Z, then numbers, with no type picked.
				SimFolder.Find<Button>(form, button).PerformClick();
				// Any text other than Ready counts as the reason; its wording is not checked.
				Assert.NotEqual("Ready", status.Text);
				SimFolder.Find<TextBox>(form, "txtX").Text = "1";
				SimFolder.Find<TextBox>(form, "txtY").Text = "2";
				SimFolder.Find<TextBox>(form, "txtZ").Text = "3";
				SimFolder.Find<Button>(form, button).PerformClick();
				Assert.NotEqual("Ready", status.Text);
			}
			foreach (string button in buttons)
			{
				// A type and numbers, except y, which is not a number.
				SimFolder.Add(form, "crate", "1", "x", "3", button);
				Assert.NotEqual("Ready", status.Text);
			}
			Assert.Empty(sim.Simulatables.Items);
			SimFolder.Add(form, "crate", "1", "2", "3");
			Assert.Equal("Ready", status.Text);
			AssertAt(Item(sim, "0"), 1, 2, 3);
			Close(form, sim);
		}

		[Fact]
		public void StepStartAndStopRunEachItemsScripts()
		{
			frm3d form = SimFolder.Start(out Simulator3d sim);
			SimFolder.Add(form, "crate", "0", "0", "0");
			SimFolder.Add(form, "ball", "3", "0", "0");
			SimFolder.Find<Button>(form, "btnStep").PerformClick();
			// One step runs each item's step script once: the crate's age goes to 1 and the ball
			// turns 15 degrees about Y.
			Assert.Equal(1L, Convert.ToInt64(Item(sim, "0").State["age"]));
			Assert.Equal(15F, Item(sim, "1").Node.Rotation.Y);

			// Start: the render loop drives the step timer until Stop.
			SimFolder.Find<Button>(form, "btnStart").PerformClick();
			// A Windows Forms timer ticks on this thread's message loop, which DrawWorld keeps
			// serving. After 500 ms it clicks Stop and closes the device, and that lets DrawWorld
			// return to the asserts.
			System.Windows.Forms.Timer stop = new System.Windows.Forms.Timer();
			stop.Interval = 500;
			stop.Tick += delegate
			{
				stop.Stop();
				SimFolder.Find<Button>(form, "btnStop").PerformClick();
				sim.View.CloseDevice();
			};
			stop.Start();
			sim.DrawWorld();
			long age = Convert.ToInt64(Item(sim, "0").State["age"]);
			Assert.True(age > 2, "age " + age);
			// Each step adds 15 degrees and wraps at 360: at age 30, 450 mod 360 gives 90.
			Assert.Equal((age * 15) % 360, Convert.ToInt64(Item(sim, "1").State["yrotation"]));
			// Serves messages for about 200 ms after Stop; the age must not change, so no further
			// step runs.
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.Equal(age, Convert.ToInt64(Item(sim, "0").State["age"]));
			// The timer already closed the device, so only the form is left.
			form.Close();
		}

		[Fact]
		public void TheSimulatablesWindowListsShowsSetsAndQueuesAnAction()
		{
			frm3d form = SimFolder.Start(out Simulator3d sim);
			SimFolder.Add(form, "crate", "0", "0", "0");
			SimFolder.Add(form, "ball", "2", "0", "0");
			SimFolder.Find<Button>(form, "btnSimulatables").PerformClick();
			// The window just opened is the last frmSimulatables among the open forms.
			frmSimulatables window = Application.OpenForms.OfType<frmSimulatables>().Last();
			ListBox simulatables = SimFolder.Find<ListBox>(window, "lstSimulatables");
			Assert.Equal(new[] { "0", "1" }, simulatables.Items.Cast<string>());
			simulatables.SelectedItem = "0";
			Assert.Equal(new[] { "open", "stepscript" }, SimFolder.Find<ListBox>(window, "lstActions").Items.Cast<string>());
			SimFolder.Find<ListBox>(window, "lstStateItems").SelectedItem = "opened";
			TextBox value = SimFolder.Find<TextBox>(window, "txtValue");
			Assert.Equal("no", value.Text);

			SimFolder.Find<ListBox>(window, "lstStateItems").SelectedItem = "age";
			value.Text = "41";
			SimFolder.Find<Button>(window, "cmdSet").PerformClick();
			// Set stores the text as given, so age is now the string 41.
			Assert.Equal("41", Item(sim, "0").State["age"]);

			SimFolder.Find<ListBox>(window, "lstActions").SelectedItem = "open";
			SimFolder.Find<Button>(window, "btnQueue").PerformClick();
			// Queuing alone runs nothing; the action runs at the next step.
			Assert.Equal("no", Item(sim, "0").State["opened"]);
			SimFolder.Find<Button>(form, "btnStep").PerformClick();
			Assert.Equal("yes", Item(sim, "0").State["opened"]);
			// The step script adds one to the 41 that was set.
			Assert.Equal(42L, Convert.ToInt64(Item(sim, "0").State["age"]));
			// The ball's own actions are not touched.
			Assert.Equal("1", Item(sim, "1").State["xscale"]);
			window.Close();
			Close(form, sim);
		}

		[Fact]
		public void TheCameraWindowMovesTheCamera()
		{
			frm3d form = SimFolder.Start(out Simulator3d sim);
			MenuStrip menu = SimFolder.Find<MenuStrip>(form, "menuStrip1");
			ToolStripMenuItem windows = (ToolStripMenuItem)menu.Items["windowsToolStripMenuItem"];
			windows.DropDownItems["cameraToolStripMenuItem"].PerformClick();
			PositionCamera window = Application.OpenForms.OfType<PositionCamera>().Last();
			Assert.Equal("-40", SimFolder.Find<TextBox>(window, "txtPositionZ").Text);
			string[] values = { "10", "20", "-30", "5", "1", "0" };
			string[] boxes = { "txtPositionX", "txtPositionY", "txtPositionZ", "txtTargetX", "txtTargetY", "txtTargetZ" };
			for (int i = 0; i < 6; i++)
			{
				SimFolder.Find<TextBox>(window, boxes[i]).Text = values[i];
			}
			SimFolder.Find<Button>(window, "btnMove").PerformClick();
			Assert.Equal(new Vector3D(10, 20, -30), sim.Camera.Position);
			Assert.Equal(new Vector3D(5, 1, 0), sim.Camera.Target);
			window.Close();
			Close(form, sim);
		}

		internal static Simulatable3d Item(Simulator3d sim, string id)
		{
			return (Simulatable3d)sim.Simulatables.LookupByID(id);
		}

		/// <summary>
		/// The item's state and its scene node are both at x, y, z.
		/// </summary>
		internal static void AssertAt(Simulatable3d item, float x, float y, float z)
		{
			// Location is read from the item's state and Node.Position from the scene, so both
			// must agree.
			Assert.Equal(new Vector3D(x, y, z), item.Location);
			Assert.Equal(new Vector3D(x, y, z), item.Node.Position);
		}

		internal static void Close(Form form, Simulator3d sim)
		{
			form.Close();
			sim.View.CloseDevice();
		}
	}
}
