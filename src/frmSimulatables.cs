/*
 * Debug window for a running simulator: it lists simulatables by ID, shows the state keys and
 * actions of the selected one, shows a key's value, lets the user overwrite that value with typed
 * text, and queues a chosen action on scripted ones. Each handler looks the entity up again in the
 * shared table by the selected ID string.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GCS.Objects.Simulation;

namespace GCS
{
	/// <summary>
	/// This is a debug form to look at various stuff in the Simulation Engine
	/// </summary>
	public class frmSimulatables : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstSimulatables;
		private System.Windows.Forms.ListBox lstStateItems;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListBox lstActions;
		private System.Windows.Forms.Button btnQueue;
		private System.Windows.Forms.Button cmdSet;
		/// <summary>
		/// Simulatables keyed by ID string, taken from the simulator in the constructor; list
		/// selections are used as keys into it.
		/// </summary>
		private System.Collections.Hashtable mySimulatables;

		private System.ComponentModel.Container components = null;

		public frmSimulatables(Simulator Simulator)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mySimulatables = Simulator.Simulatables.Items;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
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
			this.lstSimulatables = new System.Windows.Forms.ListBox();
			this.lstStateItems = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lstActions = new System.Windows.Forms.ListBox();
			this.btnQueue = new System.Windows.Forms.Button();
			this.cmdSet = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstSimulatables
			// 
			this.lstSimulatables.Location = new System.Drawing.Point(8, 0);
			this.lstSimulatables.Name = "lstSimulatables";
			this.lstSimulatables.Size = new System.Drawing.Size(48, 251);
			this.lstSimulatables.Sorted = true;
			this.lstSimulatables.TabIndex = 0;
			this.lstSimulatables.SelectedIndexChanged += new System.EventHandler(this.lstSimulatables_SelectedIndexChanged);
			// 
			// lstStateItems
			// 
			this.lstStateItems.Location = new System.Drawing.Point(64, 24);
			this.lstStateItems.Name = "lstStateItems";
			this.lstStateItems.Size = new System.Drawing.Size(120, 225);
			this.lstStateItems.Sorted = true;
			this.lstStateItems.TabIndex = 1;
			this.lstStateItems.SelectedIndexChanged += new System.EventHandler(this.lstStateItems_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(192, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "Value:";
			// 
			// txtValue
			// 
			this.txtValue.Location = new System.Drawing.Point(192, 24);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(112, 21);
			this.txtValue.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(64, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 23);
			this.label2.TabIndex = 5;
			this.label2.Text = "Properties";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(192, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "Actions";
			// 
			// lstActions
			// 
			this.lstActions.Location = new System.Drawing.Point(192, 112);
			this.lstActions.Name = "lstActions";
			this.lstActions.Size = new System.Drawing.Size(120, 108);
			this.lstActions.Sorted = true;
			this.lstActions.TabIndex = 7;
			// 
			// btnQueue
			// 
			this.btnQueue.Location = new System.Drawing.Point(240, 224);
			this.btnQueue.Name = "btnQueue";
			this.btnQueue.Size = new System.Drawing.Size(75, 23);
			this.btnQueue.TabIndex = 8;
			this.btnQueue.Text = "Queue";
			this.btnQueue.Click += new System.EventHandler(this.btnQueue_Click);
			// 
			// cmdSet
			// 
			this.cmdSet.Location = new System.Drawing.Point(208, 48);
			this.cmdSet.Name = "cmdSet";
			this.cmdSet.Size = new System.Drawing.Size(80, 23);
			this.cmdSet.TabIndex = 9;
			this.cmdSet.Text = "Set";
			this.cmdSet.Click += new System.EventHandler(this.cmdSet_Click);
			// 
			// frmSimulatables
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(320, 254);
			this.Controls.Add(this.cmdSet);
			this.Controls.Add(this.btnQueue);
			this.Controls.Add(this.lstActions);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lstStateItems);
			this.Controls.Add(this.lstSimulatables);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "frmSimulatables";
			this.Text = "frmSimulatables";
			this.Load += new System.EventHandler(this.frmSimulatables_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmSimulatables_Load(object sender, System.EventArgs e)
		{
			// Filled once when the form loads, so simulatables added later don't appear until it
			// is opened again.
			foreach (ISimulatable simulatable in mySimulatables.Values)
			{
				lstSimulatables.Items.Add(simulatable.ID.ID);
			}
		}

		private void lstSimulatables_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstSimulatables.SelectedItem != null)
			{
				BaseSimulatable simulatable = (BaseSimulatable)mySimulatables[lstSimulatables.SelectedItem];
				lstStateItems.Items.Clear();
				foreach (object key in simulatable.State.Keys)
				{
					lstStateItems.Items.Add(key);
				}
				lstActions.Items.Clear();
				// Only entries listing the "scripted" capability have Actions, so the cast is
				// checked first.
				if (simulatable.capabilities.Contains("scripted"))
				{
					ScriptedSimulatable scripted = (ScriptedSimulatable)simulatable;
					foreach (object action in scripted.Actions)
					{
						lstActions.Items.Add(action);
					}
				}
			}
		}

		private void lstStateItems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lstSimulatables.SelectedItem == null || lstStateItems.SelectedItem == null)
			{
				return;
			}
			ISimulatable simulatable = (ISimulatable)mySimulatables[lstSimulatables.SelectedItem];
			// Values of any type are shown through ToString.
			txtValue.Text = simulatable.State[lstStateItems.SelectedItem.ToString()].ToString();
		}

		private void btnQueue_Click(object sender, System.EventArgs e)
		{
			if (lstSimulatables.SelectedItem == null || lstActions.SelectedItem == null)
			{
				return;
			}
			BaseSimulatable simulatable = (BaseSimulatable)mySimulatables[lstSimulatables.SelectedItem];
			if (simulatable.capabilities.Contains("scripted"))
			{
				GCS.Objects.Simulation.ScriptedSimulatable scripted = (GCS.Objects.Simulation.ScriptedSimulatable)simulatable;
				// The action waits in the queue until the next DetermineNextState, and runs only
				// if it is listed in Actions and the state names its script file.
				scripted.QueueAction(lstActions.SelectedItem.ToString());
			}
		}

		private void cmdSet_Click(object sender, System.EventArgs e)
		{
			if (lstSimulatables.SelectedItem == null || lstStateItems.SelectedItem == null)
			{
				return;
			}
			ISimulatable simulatable = (ISimulatable)mySimulatables[lstSimulatables.SelectedItem];
			simulatable.State[lstStateItems.SelectedItem.ToString()] = txtValue.Text;
		}

	}
}
