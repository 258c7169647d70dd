/*
 * Starts the program: Main loads object resources from the Objects3d folder, gives them with a 3D
 * simulator to the main window, shows it and draws the world. ScriptDemo and IrrDemo exercise the
 * scripted simulation and the Irrlicht renderer on their own, and OutForm gathers printed lines in
 * a text box.
 */
using System;
using Irrlicht;
using Irrlicht.Core;
using Irrlicht.Video;
using Irrlicht.Scene;

using System.Windows.Forms;
using GCS.Objects.Simulation;
using GCS.Objects.Resources;
using System.Drawing;

namespace GCS
{
	public class GCSMain
	{
		public GCSMain()
		{
		}

		static void Main() 
		{
			Simulator3d S = new Simulator3d();
			ResourceManager RM = new ResourceManager("Objects");
			// Recurses into every subfolder and loads each .xml file as a resource; throws
			// DirectoryNotFoundException if Objects3d is missing.
			RM.SearchDirectory("Objects3d");
			frm3d F = new frm3d(S,RM);
			F.Show();
			// Show returns at once, so DrawWorld runs with the window already open.
			S.DrawWorld();
		}

		static void ScriptDemo() 
		{
			OutForm f = new OutForm();
			Simulator w = new Simulator();
			ScriptedSimulatable s = new ScriptedSimulatable(w);
			// The "stepscript" state value names the script file for that action.
			s.State.Add("stepscript", "Scripts/count.txt");
			s.State.Add("cows eaten", 1);

			w.Step();

			if (s.State.ContainsKey("count"))
			{
				f.PrintLine("Count key exists!");
				f.PrintLine( s.State["count"].ToString() );
			}
			else
			{
				f.PrintLine( "No count key." );
			}
			if (s.State.ContainsKey("NewCows"))
			{
				f.PrintLine( s.State["NewCows"].ToString() );
			}
			// ShowDialog blocks until the window is closed, so the printed lines stay visible.
			f.ShowDialog();
		}

		static void IrrDemo()
		{
			IrrlichtDevice device = new IrrlichtDevice( Irrlicht.Video.DriverType.OPENGL );
			device.WindowCaption = "Hi!";
			IAnimatedMesh mesh = device.SceneManager.GetMesh(@"cube.obj");
			ILightSceneNode light = device.SceneManager.AddLightSceneNode(
				null, 
				new Vector3D(3, 30, -40),
				new Colorf(255,255,255),1.0F,12);
			IAnimatedMeshSceneNode node = device.SceneManager.AddAnimatedMeshSceneNode( mesh, null, 0 );
			node.SetMaterialFlag( MaterialFlag.LIGHTING, false );
			device.SceneManager.AddCameraSceneNode( null, new Vector3D(0,30,-40), new Vector3D(1,1,1), 1);
			device.WindowCaption = "Irrlicht V. " + device.Version 
								+ " Test, GSC " + Application.ProductVersion;

			float i = 1F;
			while (device.Run()) 
			{
				device.VideoDriver.BeginScene(true, true, new Irrlicht.Video.Color(0,0,0,0) );
				device.SceneManager.DrawAll();
				device.VideoDriver.EndScene();
				// Scale is set after EndScene, so each frame draws the value set on the frame
				// before.
				node.Scale = new Vector3D(i,i,i);
				i+=0.1F;
				// Scale grows 0.1 per frame from 1, so the device closes after roughly 990 frames
				// and device.Run() then ends the loop.
				if ( i > 100f )
				{
					device.CloseDevice();
				}
			}
		}
	}

	/// <summary>
	/// This class is a dumb hack to avoid having to use messageboxes, or write to the console.
	/// </summary>
	public class OutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtOut;
		private System.ComponentModel.Container components = null;

		public OutForm()
		{
			InitializeComponent();
		}

		public void PrintLine(string s)
		{
			// Each call adds one line, ended by Environment.NewLine, below earlier output.
			txtOut.Text += s + Environment.NewLine;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtOut = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtOut
			// 
			this.txtOut.AcceptsReturn = true;
			this.txtOut.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtOut.Location = new System.Drawing.Point(0, 0);
			this.txtOut.Multiline = true;
			this.txtOut.Name = "txtOut";
			this.txtOut.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtOut.Size = new System.Drawing.Size(292, 266);
			this.txtOut.TabIndex = 0;
			this.txtOut.Text = "";
			// 
			// OutForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.txtOut);
			this.Name = "OutForm";
			this.Text = "OutForm";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
