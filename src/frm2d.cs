/*
 * A Windows Forms viewer for a 2D simulation, which creates its simulator and resource manager
 * itself when the form loads. Load sizes the picture panel to the 500x500 world, lists the
 * resource type IDs and draws the world. Add Item builds a simulatable, applies the selected
 * resource type and places it at the typed coordinates. Step, or the timer after Start, advances
 * the simulator and calls RedrawWorld. RedrawWorld moves each sprite's PictureBox relative to the
 * scroll offsets and queues sprites outside the view in arySpriteBoxes, which ClearOld then
 * removes from the panel. The mouse handlers turn a panel or sprite position into world
 * coordinates.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace GCS
{
	/// <summary>
	/// Summary description for frm2d.
	/// </summary>
	public class frm2d : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnRedraw;
		/// <summary>
		/// xsize and ysize give the world size passed to the simulator and the modulus used to wrap
		/// mouse coordinates; the view sizes bound which sprites RedrawWorld shows.
		/// </summary>
		private const int xsize=500;
		private const int ysize=500;
		private const int xviewsize=500;
		private const int yviewsize=500;
		/// <summary>
		/// Mouse pixels are divided by these to get world cells; at 1, each pixel is one cell.
		/// </summary>
		private const int boxwidth=1;
		private const int boxheight=1;

		private const string strBackImage="back.bmp";
		private System.Windows.Forms.TextBox txtX;
		private System.Windows.Forms.TextBox txtY;
		private System.Windows.Forms.Button btnSimulatables;
		private System.Windows.Forms.Button btnStep;
		private GCS.Objects.Simulation.Simulator2d Simulator;
		private System.Windows.Forms.Button btnAdd;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar stbStatus;
		private System.Windows.Forms.Panel pnlControls;
		private System.Windows.Forms.ListBox lstTypes;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Timer tmrStep;
		private System.Windows.Forms.Panel pnlPictures;
		/// <summary>
		/// World coordinate drawn at the panel's top-left corner; middle click sets it and
		/// RedrawWorld subtracts it from every sprite position.
		/// </summary>
		private int xoffset=0;
		private int yoffset=0;
		private GCS.Objects.Resources.ResourceManager ResMan;
		private GCS.Objects.Resources.ImageCache Cache;
		/// <summary>
		/// Sprites found outside the view during a redraw; ClearOld empties it at the end of each
		/// redraw.
		/// </summary>
		private System.Collections.ArrayList arySpriteBoxes;

		public frm2d()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pnlControls = new System.Windows.Forms.Panel();
			this.btnStop = new System.Windows.Forms.Button();
			this.btnStart = new System.Windows.Forms.Button();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.lstTypes = new System.Windows.Forms.ListBox();
			this.btnStep = new System.Windows.Forms.Button();
			this.btnSimulatables = new System.Windows.Forms.Button();
			this.txtY = new System.Windows.Forms.TextBox();
			this.txtX = new System.Windows.Forms.TextBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRedraw = new System.Windows.Forms.Button();
			this.stbStatus = new System.Windows.Forms.StatusBar();
			this.tmrStep = new System.Windows.Forms.Timer(this.components);
			this.pnlPictures = new System.Windows.Forms.Panel();
			this.pnlControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlControls
			// 
			this.pnlControls.AutoScroll = true;
			this.pnlControls.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pnlControls.Controls.Add(this.btnStop);
			this.pnlControls.Controls.Add(this.btnStart);
			this.pnlControls.Controls.Add(this.txtDescription);
			this.pnlControls.Controls.Add(this.lstTypes);
			this.pnlControls.Controls.Add(this.btnStep);
			this.pnlControls.Controls.Add(this.btnSimulatables);
			this.pnlControls.Controls.Add(this.txtY);
			this.pnlControls.Controls.Add(this.txtX);
			this.pnlControls.Controls.Add(this.btnAdd);
			this.pnlControls.Controls.Add(this.btnRedraw);
			this.pnlControls.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlControls.Location = new System.Drawing.Point(344, 0);
			this.pnlControls.Name = "pnlControls";
			this.pnlControls.Size = new System.Drawing.Size(136, 436);
			this.pnlControls.TabIndex = 0;
			// 
			// btnStop
			// 
			this.btnStop.Location = new System.Drawing.Point(32, 265);
			this.btnStop.Name = "btnStop";
			this.btnStop.TabIndex = 9;
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(32, 243);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(75, 29);
			this.btnStart.TabIndex = 8;
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(0, 105);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ReadOnly = true;
			this.txtDescription.Size = new System.Drawing.Size(136, 60);
			this.txtDescription.TabIndex = 7;
			this.txtDescription.Text = "";
			// 
			// lstTypes
			// 
			this.lstTypes.Location = new System.Drawing.Point(0, 55);
			this.lstTypes.Name = "lstTypes";
			this.lstTypes.Size = new System.Drawing.Size(136, 56);
			this.lstTypes.TabIndex = 6;
			this.lstTypes.SelectedIndexChanged += new System.EventHandler(this.lstTypes_SelectedIndexChanged);
			// 
			// btnStep
			// 
			this.btnStep.Location = new System.Drawing.Point(32, 221);
			this.btnStep.Name = "btnStep";
			this.btnStep.Size = new System.Drawing.Size(75, 27);
			this.btnStep.TabIndex = 5;
			this.btnStep.Text = "Step";
			this.btnStep.Click += new System.EventHandler(this.btnStep_Click);
			// 
			// btnSimulatables
			// 
			this.btnSimulatables.Location = new System.Drawing.Point(32, 193);
			this.btnSimulatables.Name = "btnSimulatables";
			this.btnSimulatables.Size = new System.Drawing.Size(75, 31);
			this.btnSimulatables.TabIndex = 4;
			this.btnSimulatables.Text = "Show Simulatables";
			this.btnSimulatables.Click += new System.EventHandler(this.btnSimulatables_Click);
			// 
			// txtY
			// 
			this.txtY.Location = new System.Drawing.Point(80, 39);
			this.txtY.Name = "txtY";
			this.txtY.Size = new System.Drawing.Size(40, 20);
			this.txtY.TabIndex = 3;
			this.txtY.Text = "Y";
			// 
			// txtX
			// 
			this.txtX.Location = new System.Drawing.Point(16, 39);
			this.txtX.Name = "txtX";
			this.txtX.Size = new System.Drawing.Size(40, 20);
			this.txtX.TabIndex = 2;
			this.txtX.Text = "X";
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(32, 172);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 28);
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "Add Item";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRedraw
			// 
			this.btnRedraw.Location = new System.Drawing.Point(32, 11);
			this.btnRedraw.Name = "btnRedraw";
			this.btnRedraw.Size = new System.Drawing.Size(75, 21);
			this.btnRedraw.TabIndex = 0;
			this.btnRedraw.Text = "Redraw";
			this.btnRedraw.Click += new System.EventHandler(this.btnRedraw_Click);
			// 
			// stbStatus
			// 
			this.stbStatus.Location = new System.Drawing.Point(0, 423);
			this.stbStatus.Name = "stbStatus";
			this.stbStatus.Size = new System.Drawing.Size(344, 13);
			this.stbStatus.TabIndex = 1;
			// 
			// tmrStep
			// 
			this.tmrStep.Interval = 1;
			this.tmrStep.Tick += new System.EventHandler(this.tmrStep_Tick);
			// 
			// pnlPictures
			// 
			this.pnlPictures.Location = new System.Drawing.Point(0, 0);
			this.pnlPictures.Name = "pnlPictures";
			this.pnlPictures.Size = new System.Drawing.Size(288, 199);
			this.pnlPictures.TabIndex = 2;
            this.pnlPictures.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Viewer_MouseMove);
            this.pnlPictures.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Viewer_MouseDown);
			// 
			// frm2d
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(480, 436);
			this.Controls.Add(this.pnlPictures);
			this.Controls.Add(this.stbStatus);
			this.Controls.Add(this.pnlControls);
			this.Name = "frm2d";
			this.Text = "frm2d";
			this.Load += new System.EventHandler(this.frm2d_Load);
			this.pnlControls.ResumeLayout(false);
			this.ResumeLayout(false);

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

		private void frm2d_Load(object sender, System.EventArgs e)
		{
			// Every handler uses these objects, so they rely on Load having run first.
			Simulator=new GCS.Objects.Simulation.Simulator2d(xsize,ysize);
			ResMan=new GCS.Objects.Resources.ResourceManager("Objects");
			ResMan.SearchDirectory("Objects");

			this.SuspendLayout();

			pnlPictures.Width=xsize;
			pnlPictures.Height=ysize;
			// The form width adds the control strip and a small margin to the world width, and the
			// height adds the status bar, so the whole 500x500 panel stays visible.
			this.Width=xsize + this.pnlControls.Width + 10;
			this.Height = ysize + stbStatus.Height+ 34;
			
			this.ResumeLayout(false);

			foreach(object id in ResMan.Namespace.Items.Keys)
			{
				lstTypes.Items.Add(id.ToString());
			}
			Cache = new GCS.Objects.Resources.ImageCache();

			arySpriteBoxes=new ArrayList();

			RedrawWorld();
			stbStatus.Text="Ready";
		}

		private void btnRedraw_Click(object sender, System.EventArgs e)
		{
			RedrawWorld();
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			stbStatus.Text="Ready";

			// Declared outside the try so the catch can take a partly set-up object back out of
			// the simulator.
			GCS.Objects.Simulation.Simulatable2d newobj=null;
			try
			{
				newobj= new GCS.Objects.Simulation.Simulatable2d(Simulator);
                ((GCS.Objects.Resources.Resource)ResMan.Namespace.LookupByID(lstTypes.SelectedItem.ToString())).Type(newobj);
				// Convert.ToInt32 throws on the placeholder text "X" or "Y" and on any non-integer
				// input.
				newobj.PopTo(System.Convert.ToInt32(txtX.Text),System.Convert.ToInt32(txtY.Text));
			}
			catch(System.Exception ex)
			{
				stbStatus.Text=ex.ToString();
				if(newobj!=null)
				{
					Simulator.Remove(newobj);
				}
			}
			// Runs whether or not the add succeeded, so the view shows the simulator's current
			// contents.
			RedrawWorld();
		}

		private void btnSimulatables_Click(object sender, System.EventArgs e)
		{
			frmSimulatables f=new frmSimulatables(this.Simulator);
			// Modal: this form takes no input until the dialog closes.
			f.ShowDialog();
		}

		private void btnStep_Click(object sender, System.EventArgs e)
		{
			StepSim();
		}

		public void RedrawWorld()
		{
			Simulator.RebuildSpace();

			this.SuspendLayout();

			foreach(GCS.Objects.Simulation.Simulatable2d simulatable in Simulator.Simulatables.Items.Values)
			{
				// Only simulatables with a sprite entry in their state are drawn; all others are
				// skipped.
				if(simulatable.State["sprite"]!=null)
				{
					// Example: xlocation 300 with xoffset 100 gives xloc 200, which lies in
					// 0..499, so the sprite is drawn 200 pixels from the panel's left edge.
					int xloc=((int)simulatable.State["xlocation"])-xoffset;

					int yloc=((int)simulatable.State["ylocation"])-yoffset;
					System.Windows.Forms.PictureBox sprite=simulatable.picSprite;
					if(xloc>-1 && xloc<xviewsize && yloc>-1 && yloc<yviewsize)
					{
						
						sprite.Image=this.Cache.GetImage(simulatable.Sprite);
						sprite.Left=xloc;
						sprite.Top=yloc;
						sprite.Width=sprite.Image.Width;
						sprite.Height=sprite.Image.Height;
						// Removing before adding leaves exactly one handler of each kind, even
						// though this runs on every step; removing a handler that is not attached
						// does nothing.
						sprite.MouseMove-=new MouseEventHandler(this.Viewer_MouseMove);
						sprite.MouseDown-=new MouseEventHandler(this.Viewer_MouseDown);
						sprite.MouseMove+=new MouseEventHandler(this.Viewer_MouseMove);
						sprite.MouseDown+=new MouseEventHandler(this.Viewer_MouseDown);
					
						// The Contains check stops a sprite that is already on the panel from
						// being added again.
						if(!this.pnlPictures.Controls.Contains(sprite))
						{
							this.pnlPictures.Controls.Add(sprite);
						}
					}
					else
					{
						// Out-of-view sprites are only queued here; they are removed after the
						// loop.
						arySpriteBoxes.Add(sprite);
					}
				}
			}
			ClearOld();

			this.ResumeLayout();
		}

		void ClearOld()
		{
			foreach(Control sprite in arySpriteBoxes)
			{
				pnlPictures.Controls.Remove(sprite);
			}
			arySpriteBoxes.Clear();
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
			tmrStep.Enabled = true;
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			tmrStep.Enabled = false;
		}

		public void StepSim()
		{
			stbStatus.Text="Ready";

			// An exception from Step or the redraw goes to the status bar; the timer stays on, so
			// a failing step repeats on every tick.
			try
			{
				Simulator.Step();
				RedrawWorld();
			}
			catch(System.Exception ex)
			{
				stbStatus.Text=ex.ToString();
			}
		}

		private void Viewer_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Integer division happens before rounding. Example: e.X 250 with xoffset 100 gives x
			// 350.
			int x=(int)Math.Round((double)((e.X/boxwidth)),0) % xsize + xoffset;
			int y=(int)Math.Round((double)((e.Y/boxheight)),0) % ysize + yoffset;
			// On a sprite, e.X and e.Y are relative to the sprite itself, so its Left and Top on
			// the panel give the position instead.
			if(sender.GetType()==typeof(PictureBox))
			{
				x=(int)Math.Round((double)(((PictureBox)sender).Left/boxwidth),0) % xsize + xoffset;
				y=(int)Math.Round((double)(((PictureBox)sender).Top/boxheight),0) % ysize + yoffset;
			}
			this.Text="(" + x.ToString() + "," + y.ToString() + ")";
		}

		private void Viewer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int x=(int)Math.Round((double)((e.X/boxwidth)),0)% xsize + xoffset;
			int y=(int)Math.Round((double)((e.Y/boxheight)),0) % ysize + yoffset;
			if(sender.GetType()==typeof(PictureBox))
			{
				x=(int)Math.Round((double)(((PictureBox)sender).Left/boxwidth),0) % xsize + xoffset;
				y=(int)Math.Round((double)(((PictureBox)sender).Top/boxheight),0) % ysize + yoffset;
			}
			//Show the areas of the picture box the user presses the mousebutton down in
			if(e.Button==MouseButtons.Left)
			{
				// A left click copies the world position into the boxes that Add Item reads.
				txtX.Text=x.ToString();
				txtY.Text=y.ToString();
			}
			if(e.Button==MouseButtons.Middle)
			{
				//scroll setting center
				xoffset=x-xsize/2;
				// Recenters the view on the clicked point: x 350 gives xoffset 350-250=100, so
				// world x 350 is drawn at panel x 250.
				yoffset=y-ysize/2;
				RedrawWorld();
			}
		}

	}
}
