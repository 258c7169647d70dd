using System;
using GCS;
using GCS.Objects.Resources;
using GCS.Objects.Simulation;
using System.Windows.Forms;
using Xunit;

namespace Tests.B
{
	/// <summary>
	/// Program B runs from sim/ (its object types are in sim/Objects3d). Tests that run it join this
	/// collection: it makes that folder the current one while they run, one at a time and apart from
	/// the other collections.
	/// </summary>
	[CollectionDefinition(Name, DisableParallelization = true)]
	public class SimFolder : ICollectionFixture<SimFolder>, IDisposable
	{
		public const string Name = "Simulation.exe run folder";

		private readonly string before = Environment.CurrentDirectory;

		public SimFolder()
		{
			// The base folder, not the assembly's, which xunit may shadow-copy elsewhere.
			Environment.CurrentDirectory = System.IO.Path.GetFullPath(System.IO.Path.Combine(
				AppDomain.CurrentDomain.BaseDirectory, "../../../../sim"));
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = before;
		}

		/// <summary>
		/// What GCSMain.Main does before its render loop: the simulator, the object types, and frm3d.
		/// </summary>
		public static frm3d Start(out Simulator3d Simulator)
		{
			Simulator = new Simulator3d();
			ResourceManager resources = new ResourceManager("Objects");
			resources.SearchDirectory("Objects3d");
			frm3d form = new frm3d(Simulator, resources);
			form.Show();
			return form;
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Picks a type and adds an item of it at x, y, z with the button of that name.
		/// </summary>
		public static void Add(Form form, string type, string x, string y, string z, string button = "btnAdd")
		{
			Find<ListBox>(form, "lstTypes").SelectedItem = type;
			Find<TextBox>(form, "txtX").Text = x;
			Find<TextBox>(form, "txtY").Text = y;
			Find<TextBox>(form, "txtZ").Text = z;
			Find<Button>(form, button).PerformClick();
		}
	}
}
