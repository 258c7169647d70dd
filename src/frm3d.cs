/*
 * A control window for a 3D simulation that takes an existing Simulator3d and ResourceManager from
 * its caller instead of creating them. Load lists the resource type IDs. Add Item and Add Item as
 * Physical read the X/Y/Z boxes, build a Simulatable3d or a PhysicsSimulatable from the selected
 * resource, and move it to that point. Step, or the timer after Start, calls Simulator.Step; this
 * form draws nothing itself. The buttons and menu items open the simulatables and camera windows
 * without blocking this one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Irrlicht.Video;
using GCS.Objects.Simulation;
using GCS.Objects.Resources;
using Irrlicht.Core;
using GCS.Support;

namespace GCS
{
	/// <summary>
	/// Summary description for frm3d.
	/// </summary>
	public class frm3d : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem cameraToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem simulatablesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem windowsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.TextBox txtX;
		private System.Windows.Forms.TextBox txtY;
		private System.Windows.Forms.Button btnSimulatables;
		private System.Windows.Forms.Button btnStep;
		private System.Windows.Forms.Button btnAdd;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar stbStatus;
		private System.Windows.Forms.ListBox lstTypes;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Timer tmrStep;
		private TextBox txtZ;
		private GCS.Objects.Simulation.Simulator3d Simulator;
		private Button button1;
		private GCS.Objects.Resources.ResourceManager ResMan;

		public frm3d(Simulator3d Sim,GCS.Objects.Resources.ResourceManager Res)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			// Load and both add handlers read these shared objects, so the caller must pass them
			// in non-null.
			ResMan=Res;

			Simulator = Sim;

			
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnStop = new System.Windows.Forms.Button();
			this.btnStart = new System.Windows.Forms.Button();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lstTypes = new System.Windows.Forms.ListBox();
			this.btnStep = new System.Windows.Forms.Button();
			this.btnSimulatables = new System.Windows.Forms.Button();
			this.txtY = new System.Windows.Forms.TextBox();
			this.txtX = new System.Windows.Forms.TextBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.tmrStep = new System.Windows.Forms.Timer(this.components);
			this.txtZ = new System.Windows.Forms.TextBox();
			this.stbStatus = new System.Windows.Forms.StatusBar();
			this.button1 = new System.Windows.Forms.Button();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.windowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.simulatablesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cameraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnStop
			// 
			this.btnStop.Location = new System.Drawing.Point(0, 78);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(75, 22);
			this.btnStop.TabIndex = 9;
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(0, 50);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(75, 22);
			this.btnStart.TabIndex = 8;
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(219, 23);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ReadOnly = true;
			this.txtDescription.Size = new System.Drawing.Size(136, 89);
			this.txtDescription.TabIndex = 7;
			// 
			// lstTypes
			// 
			this.lstTypes.Location = new System.Drawing.Point(81, 43);
			this.lstTypes.Name = "lstTypes";
			this.lstTypes.Size = new System.Drawing.Size(132, 69);
			this.lstTypes.TabIndex = 6;
			this.lstTypes.SelectedIndexChanged += new System.EventHandler(this.lstTypes_SelectedIndexChanged);
			// 
			// btnStep
			// 
			this.btnStep.Location = new System.Drawing.Point(0, 23);
			this.btnStep.Name = "btnStep";
			this.btnStep.Size = new System.Drawing.Size(75, 22);
			this.btnStep.TabIndex = 5;
			this.btnStep.Text = "Step";
			this.btnStep.Click += new System.EventHandler(this.btnStep_Click);
			// 
			// btnSimulatables
			// 
			this.btnSimulatables.Location = new System.Drawing.Point(363, 92);
			this.btnSimulatables.Name = "btnSimulatables";
			this.btnSimulatables.Size = new System.Drawing.Size(112, 20);
			this.btnSimulatables.TabIndex = 4;
			this.btnSimulatables.Text = "Show Simulatables";
			this.btnSimulatables.Click += new System.EventHandler(this.btnSimulatables_Click);
			// 
			// txtY
			// 
			this.txtY.Location = new System.Drawing.Point(127, 21);
			this.txtY.Name = "txtY";
			this.txtY.Size = new System.Drawing.Size(40, 21);
			this.txtY.TabIndex = 3;
			this.txtY.Text = "Y";
			// 
			// txtX
			// 
			this.txtX.Location = new System.Drawing.Point(81, 21);
			this.txtX.Name = "txtX";
			this.txtX.Size = new System.Drawing.Size(40, 21);
			this.txtX.TabIndex = 2;
			this.txtX.Text = "X";
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(363, 23);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(112, 22);
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "Add Item";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// tmrStep
			// 
			this.tmrStep.Interval = 1;
			this.tmrStep.Tick += new System.EventHandler(this.tmrStep_Tick);
			// 
			// txtZ
			// 
			this.txtZ.Location = new System.Drawing.Point(173, 21);
			this.txtZ.Name = "txtZ";
			this.txtZ.Size = new System.Drawing.Size(40, 21);
			this.txtZ.TabIndex = 0;
			this.txtZ.Text = "Z";
			// 
			// stbStatus
			// 
			this.stbStatus.Location = new System.Drawing.Point(0, 131);
			this.stbStatus.Name = "stbStatus";
			this.stbStatus.Size = new System.Drawing.Size(483, 11);
			this.stbStatus.TabIndex = 10;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(363, 50);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(112, 36);
			this.button1.TabIndex = 11;
			this.button1.Text = "Add Item as Physical";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.windowsToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(483, 24);
			this.menuStrip1.TabIndex = 12;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
			this.exitToolStripMenuItem.Text = "Exit (Not Implemented)";
			// 
			// windowsToolStripMenuItem
			// 
			this.windowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.simulatablesToolStripMenuItem,
            this.cameraToolStripMenuItem});
			this.windowsToolStripMenuItem.Name = "windowsToolStripMenuItem";
			this.windowsToolStripMenuItem.Size = new System.Drawing.Size(62, 20);
			this.windowsToolStripMenuItem.Text = "Windows";
			// 
			// simulatablesToolStripMenuItem
			// 
			this.simulatablesToolStripMenuItem.Name = "simulatablesToolStripMenuItem";
			this.simulatablesToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
			this.simulatablesToolStripMenuItem.Text = "Simulatables";
			this.simulatablesToolStripMenuItem.Click += new System.EventHandler(this.SimulatablesToolStripMenuItemClick);
			// 
			// cameraToolStripMenuItem
			// 
			this.cameraToolStripMenuItem.Name = "cameraToolStripMenuItem";
			this.cameraToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
			this.cameraToolStripMenuItem.Text = "Camera";
			this.cameraToolStripMenuItem.Click += new System.EventHandler(this.CameraToolStripMenuItemClick);
			// 
			// frm3d
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(483, 142);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.stbStatus);
			this.Controls.Add(this.txtZ);
			this.Controls.Add(this.txtX);
			this.Controls.Add(this.txtY);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnSimulatables);
			this.Controls.Add(this.lstTypes);
			this.Controls.Add(this.btnStep);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.menuStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "frm3d";
			this.Text = "The GCS";
			this.Load += new System.EventHandler(this.frm3d_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		/// <summary>
		/// This opens our simulatables form
		/// </summary>
		public void ShowSimulatables()
		{
			frmSimulatables f=new frmSimulatables(this.Simulator);
			// Non-modal, so several simulatables windows can be open while the simulation runs.
			f.Show();
		}

		public void ShowCameraForm()
		{
			// The camera form gets the simulator's own camera object.
			PositionCamera pop = new PositionCamera(Simulator.Camera);
			pop.Show();
		}

		/// <summary>
		/// Fills the type list from the shared resource manager.
		/// </summary>
		private void frm3d_Load(object sender, System.EventArgs e)
		{
			foreach(object id in ResMan.Namespace.Items.Keys)
			{
				lstTypes.Items.Add(id.ToString());
			}

			stbStatus.Text="Ready";
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			stbStatus.Text="Ready";

			GCS.Objects.Simulation.Simulatable3d newobj=null;

			try
			{
				// Convert.ToDecimal throws on the placeholder text or non-numeric input, and the catch
				// below shows it. Decimal parsing follows the current culture's number format.
				float x = (float)System.Convert.ToDecimal(txtX.Text);
				float y = (float)System.Convert.ToDecimal(txtY.Text);
				float z = (float)System.Convert.ToDecimal(txtZ.Text);

				// The resource is passed to the constructor here, while the 2D form applies the
				// type after construction.
				newobj= new GCS.Objects.Simulation.Simulatable3d(Simulator,
					(GCS.Objects.Resources.Resource)ResMan.Namespace.LookupByID(lstTypes.SelectedItem.ToString()));
				newobj.PopTo(new Vector3D(x,y,z));
			}
			catch(System.Exception ex)
			{
				// Only the message is shown, so the short status bar gets a short line rather than
				// the full stack trace.
				stbStatus.Text=ex.Message;
			}
		}

		private void btnSimulatables_Click(object sender, System.EventArgs e)
		{
			ShowSimulatables();
		}

		private void btnStep_Click(object sender, System.EventArgs e)
		{
			StepSim();
		}

		private void lstTypes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			txtDescription.Text=((GCS.Objects.Resources.Resource)ResMan.Namespace.LookupByID(lstTypes.SelectedItem.ToString())).Description;
		}

		private void tmrStep_Tick(object sender, System.EventArgs e)
		{
			StepSim();
		}

		private void btnStart_Click(object sender, System.EventArgs e)
		{
			// The interval is 1 ms, but a Windows Forms timer ticks on the UI thread, so steps
			// never run while another handler is still running.
			tmrStep.Enabled = true;
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			tmrStep.Enabled = false;
		}

		public void StepSim()
		{
			stbStatus.Text="Ready";
			// There is no try here, so an exception from Step leaves through the button or timer
			// handler that called it.
			Simulator.Step();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			stbStatus.Text="Ready";

			try
			{
				float x = (float)System.Convert.ToDecimal(txtX.Text);
				float y = (float)System.Convert.ToDecimal(txtY.Text);
				float z = (float)System.Convert.ToDecimal(txtZ.Text);

				// Same steps as btnAdd_Click, but it builds a PhysicsSimulatable, which is held in
				// a Simulatable3d variable.
				Simulatable3d newobj = new PhysicsSimulatable(Simulator,
					(Resource)ResMan.Namespace.LookupByID(lstTypes.SelectedItem.ToString()) );
				newobj.PopTo(new Vector3D(x,y,z));
			}
			catch(System.Exception ex)
			{
				stbStatus.Text=ex.Message;
			}
		}

		private void SimulatablesToolStripMenuItemClick(object sender, EventArgs e)
		{
			ShowSimulatables();
		}

		private void CameraToolStripMenuItemClick(object sender, EventArgs e)
		{
			ShowCameraForm();
		}
	}
}
