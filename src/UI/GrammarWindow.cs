/*
 * A window for grammar induction: the user picks a learner, loads a learning set, learns on a
 * background thread, and sees the figures, the rules and a report. The learner's controller is
 * made lazily by getController and dropped by newLearner whenever the algorithm, the settings or
 * the grammar file changes. Learner events arrive on the worker thread and are marshalled to the
 * window with BeginInvoke. While worker is set, updateControls disables every button and the combo
 * box.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GCS.GCSBase;
using GCS.General;
using GCS.InputData;
using GCS.sGCS.test;
using GCS.UI.Controllers;
using GCS.Visualisation;

namespace GCS.UI
{
	/// <summary>
	/// The toolkit's window: choose a learner, load a learning set, learn with progress, and see
	/// the results, the grammar and the report.
	/// </summary>
	public class GrammarWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox cmbAlgorithm;
		private System.Windows.Forms.Button btnLoadSet;
		private System.Windows.Forms.Button btnLoadGenRGenS;
		private System.Windows.Forms.Button btnLoadAmyloid;
		private System.Windows.Forms.Button btnLearn;
		private System.Windows.Forms.Button btnLoadSettings;
		private System.Windows.Forms.Button btnSaveSettings;
		private System.Windows.Forms.Button btnLoadGrammar;
		private System.Windows.Forms.Button btnSaveGrammar;
		private System.Windows.Forms.Button btnSaveTrees;
		private System.Windows.Forms.Button btnROC;
		private System.Windows.Forms.TextBox txtExample;
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.Label lblTestResult;
		private System.Windows.Forms.ProgressBar prgLearning;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.TextBox txtResults;
		private System.Windows.Forms.ListBox lstRules;
		private System.Windows.Forms.TextBox txtReport;
		private System.Windows.Forms.PictureBox picROC;
		private System.Windows.Forms.OpenFileDialog dlgOpen;
		private System.Windows.Forms.SaveFileDialog dlgSave;

		/// <summary>
		/// Read by each new learner; replacing it has effect only after newLearner.
		/// </summary>
		private Settings settings = new Settings();
		/// <summary>
		/// Null until getController builds it; newLearner sets it back to null.
		/// </summary>
		private GCSController gcsController;
		private TestData learningSet;
		/// <summary>
		/// Non-null while a learning run or the ROC sweep is running; it is cleared on the window's
		/// thread when the run ends.
		/// </summary>
		private Thread worker;
		/// <summary>
		/// Set once a run ends; Save parse trees and the ROC test need it.
		/// </summary>
		private bool learned;

		public GrammarWindow()
		{
			InitializeComponent();
			// Moving the selection from none to the first item raises SelectedIndexChanged, so
			// newLearner also sets the initial button states.
			cmbAlgorithm.SelectedIndex = 0;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.cmbAlgorithm = new System.Windows.Forms.ComboBox();
			this.btnLoadSet = new System.Windows.Forms.Button();
			this.btnLoadGenRGenS = new System.Windows.Forms.Button();
			this.btnLoadAmyloid = new System.Windows.Forms.Button();
			this.btnLearn = new System.Windows.Forms.Button();
			this.btnLoadSettings = new System.Windows.Forms.Button();
			this.btnSaveSettings = new System.Windows.Forms.Button();
			this.btnLoadGrammar = new System.Windows.Forms.Button();
			this.btnSaveGrammar = new System.Windows.Forms.Button();
			this.btnSaveTrees = new System.Windows.Forms.Button();
			this.btnROC = new System.Windows.Forms.Button();
			this.txtExample = new System.Windows.Forms.TextBox();
			this.btnTest = new System.Windows.Forms.Button();
			this.lblTestResult = new System.Windows.Forms.Label();
			this.prgLearning = new System.Windows.Forms.ProgressBar();
			this.lblStatus = new System.Windows.Forms.Label();
			this.txtResults = new System.Windows.Forms.TextBox();
			this.lstRules = new System.Windows.Forms.ListBox();
			this.txtReport = new System.Windows.Forms.TextBox();
			this.picROC = new System.Windows.Forms.PictureBox();
			this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
			this.dlgSave = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.picROC)).BeginInit();
			this.SuspendLayout();
			// 
			// cmbAlgorithm
			// 
			this.cmbAlgorithm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAlgorithm.Items.AddRange(new object[] { LineCommandController.ALG_GCS, LineCommandController.ALG_SGCS, LineCommandController.ALG_FGCS });
			this.cmbAlgorithm.Location = new System.Drawing.Point(8, 8);
			this.cmbAlgorithm.Name = "cmbAlgorithm";
			this.cmbAlgorithm.Size = new System.Drawing.Size(150, 21);
			this.cmbAlgorithm.TabIndex = 0;
			this.cmbAlgorithm.SelectedIndexChanged += new System.EventHandler(this.cmbAlgorithm_SelectedIndexChanged);
			// 
			// btnLoadSet
			// 
			this.btnLoadSet.Location = new System.Drawing.Point(8, 36);
			this.btnLoadSet.Name = "btnLoadSet";
			this.btnLoadSet.Size = new System.Drawing.Size(150, 24);
			this.btnLoadSet.TabIndex = 1;
			this.btnLoadSet.Text = "Load learning set...";
			this.btnLoadSet.Click += new System.EventHandler(this.btnLoadSet_Click);
			// 
			// btnLoadGenRGenS
			// 
			this.btnLoadGenRGenS.Location = new System.Drawing.Point(8, 64);
			this.btnLoadGenRGenS.Name = "btnLoadGenRGenS";
			this.btnLoadGenRGenS.Size = new System.Drawing.Size(150, 24);
			this.btnLoadGenRGenS.TabIndex = 2;
			this.btnLoadGenRGenS.Text = "Load GenRGenS set...";
			this.btnLoadGenRGenS.Click += new System.EventHandler(this.btnLoadGenRGenS_Click);
			// 
			// btnLoadAmyloid
			// 
			this.btnLoadAmyloid.Location = new System.Drawing.Point(8, 92);
			this.btnLoadAmyloid.Name = "btnLoadAmyloid";
			this.btnLoadAmyloid.Size = new System.Drawing.Size(150, 24);
			this.btnLoadAmyloid.TabIndex = 3;
			this.btnLoadAmyloid.Text = "Load Amyloid database";
			this.btnLoadAmyloid.Click += new System.EventHandler(this.btnLoadAmyloid_Click);
			// 
			// btnLearn
			// 
			this.btnLearn.Enabled = false;
			this.btnLearn.Location = new System.Drawing.Point(8, 120);
			this.btnLearn.Name = "btnLearn";
			this.btnLearn.Size = new System.Drawing.Size(150, 24);
			this.btnLearn.TabIndex = 4;
			this.btnLearn.Text = "Learn";
			this.btnLearn.Click += new System.EventHandler(this.btnLearn_Click);
			// 
			// btnLoadSettings
			// 
			this.btnLoadSettings.Location = new System.Drawing.Point(8, 160);
			this.btnLoadSettings.Name = "btnLoadSettings";
			this.btnLoadSettings.Size = new System.Drawing.Size(150, 24);
			this.btnLoadSettings.TabIndex = 5;
			this.btnLoadSettings.Text = "Load settings...";
			this.btnLoadSettings.Click += new System.EventHandler(this.btnLoadSettings_Click);
			// 
			// btnSaveSettings
			// 
			this.btnSaveSettings.Location = new System.Drawing.Point(8, 188);
			this.btnSaveSettings.Name = "btnSaveSettings";
			this.btnSaveSettings.Size = new System.Drawing.Size(150, 24);
			this.btnSaveSettings.TabIndex = 6;
			this.btnSaveSettings.Text = "Save settings...";
			this.btnSaveSettings.Click += new System.EventHandler(this.btnSaveSettings_Click);
			// 
			// btnLoadGrammar
			// 
			this.btnLoadGrammar.Location = new System.Drawing.Point(8, 228);
			this.btnLoadGrammar.Name = "btnLoadGrammar";
			this.btnLoadGrammar.Size = new System.Drawing.Size(150, 24);
			this.btnLoadGrammar.TabIndex = 7;
			this.btnLoadGrammar.Text = "Load grammar...";
			this.btnLoadGrammar.Click += new System.EventHandler(this.btnLoadGrammar_Click);
			// 
			// btnSaveGrammar
			// 
			this.btnSaveGrammar.Enabled = false;
			this.btnSaveGrammar.Location = new System.Drawing.Point(8, 256);
			this.btnSaveGrammar.Name = "btnSaveGrammar";
			this.btnSaveGrammar.Size = new System.Drawing.Size(150, 24);
			this.btnSaveGrammar.TabIndex = 8;
			this.btnSaveGrammar.Text = "Save grammar...";
			this.btnSaveGrammar.Click += new System.EventHandler(this.btnSaveGrammar_Click);
			// 
			// btnSaveTrees
			// 
			this.btnSaveTrees.Enabled = false;
			this.btnSaveTrees.Location = new System.Drawing.Point(8, 284);
			this.btnSaveTrees.Name = "btnSaveTrees";
			this.btnSaveTrees.Size = new System.Drawing.Size(150, 24);
			this.btnSaveTrees.TabIndex = 9;
			this.btnSaveTrees.Text = "Save parse trees";
			this.btnSaveTrees.Click += new System.EventHandler(this.btnSaveTrees_Click);
			// 
			// btnROC
			// 
			this.btnROC.Enabled = false;
			this.btnROC.Location = new System.Drawing.Point(8, 312);
			this.btnROC.Name = "btnROC";
			this.btnROC.Size = new System.Drawing.Size(150, 24);
			this.btnROC.TabIndex = 10;
			this.btnROC.Text = "ROC test";
			this.btnROC.Click += new System.EventHandler(this.btnROC_Click);
			// 
			// txtExample
			// 
			this.txtExample.Location = new System.Drawing.Point(8, 352);
			this.txtExample.Name = "txtExample";
			this.txtExample.Size = new System.Drawing.Size(150, 20);
			this.txtExample.TabIndex = 11;
			// 
			// btnTest
			// 
			this.btnTest.Enabled = false;
			this.btnTest.Location = new System.Drawing.Point(8, 378);
			this.btnTest.Name = "btnTest";
			this.btnTest.Size = new System.Drawing.Size(70, 24);
			this.btnTest.TabIndex = 12;
			this.btnTest.Text = "Test";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// 
			// lblTestResult
			// 
			this.lblTestResult.Location = new System.Drawing.Point(84, 383);
			this.lblTestResult.Name = "lblTestResult";
			this.lblTestResult.Size = new System.Drawing.Size(74, 18);
			this.lblTestResult.TabIndex = 13;
			// 
			// prgLearning
			// 
			this.prgLearning.Location = new System.Drawing.Point(168, 8);
			this.prgLearning.Name = "prgLearning";
			this.prgLearning.Size = new System.Drawing.Size(420, 21);
			this.prgLearning.TabIndex = 14;
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(168, 36);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(420, 18);
			this.lblStatus.TabIndex = 15;
			this.lblStatus.Text = "Load a learning set.";
			// 
			// txtResults
			// 
			this.txtResults.Location = new System.Drawing.Point(168, 60);
			this.txtResults.Multiline = true;
			this.txtResults.Name = "txtResults";
			this.txtResults.ReadOnly = true;
			this.txtResults.Size = new System.Drawing.Size(200, 180);
			this.txtResults.TabIndex = 16;
			// 
			// lstRules
			// 
			this.lstRules.Location = new System.Drawing.Point(376, 60);
			this.lstRules.Name = "lstRules";
			this.lstRules.Size = new System.Drawing.Size(212, 342);
			this.lstRules.TabIndex = 17;
			// 
			// txtReport
			// 
			this.txtReport.Location = new System.Drawing.Point(8, 412);
			this.txtReport.Name = "txtReport";
			this.txtReport.ReadOnly = true;
			this.txtReport.Size = new System.Drawing.Size(580, 20);
			this.txtReport.TabIndex = 18;
			// 
			// picROC
			// 
			this.picROC.Location = new System.Drawing.Point(168, 248);
			this.picROC.Name = "picROC";
			this.picROC.Size = new System.Drawing.Size(200, 154);
			this.picROC.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picROC.TabIndex = 19;
			this.picROC.TabStop = false;
			// 
			// GrammarWindow
			// 
			this.ClientSize = new System.Drawing.Size(596, 440);
			this.Controls.Add(this.cmbAlgorithm);
			this.Controls.Add(this.btnLoadSet);
			this.Controls.Add(this.btnLoadGenRGenS);
			this.Controls.Add(this.btnLoadAmyloid);
			this.Controls.Add(this.btnLearn);
			this.Controls.Add(this.btnLoadSettings);
			this.Controls.Add(this.btnSaveSettings);
			this.Controls.Add(this.btnLoadGrammar);
			this.Controls.Add(this.btnSaveGrammar);
			this.Controls.Add(this.btnSaveTrees);
			this.Controls.Add(this.btnROC);
			this.Controls.Add(this.txtExample);
			this.Controls.Add(this.btnTest);
			this.Controls.Add(this.lblTestResult);
			this.Controls.Add(this.prgLearning);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.txtResults);
			this.Controls.Add(this.lstRules);
			this.Controls.Add(this.txtReport);
			this.Controls.Add(this.picROC);
			this.Name = "GrammarWindow";
			this.Text = "Grammar induction";
			((System.ComponentModel.ISupportInitialize)(this.picROC)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Shows a file dialog; the chosen name is in its FileName.
		/// </summary>
		protected virtual DialogResult showDialog(FileDialog dialog)
		{
			// Virtual so that a subclass can answer for the modal dialog.
			return dialog.ShowDialog(this);
		}

		private string chooseFile(FileDialog dialog, string filter)
		{
			dialog.Filter = filter;
			// Null when the dialog is cancelled; every caller then does nothing.
			return showDialog(dialog) == DialogResult.OK ? dialog.FileName : null;
		}

		/// <summary>
		/// The learner of the chosen algorithm with the current settings, made as the command line
		/// makes it; the next one is made after the algorithm or the settings change.
		/// </summary>
		private GCSController getController()
		{
			// Cached: the algorithm and the settings are read only when the controller is built.
			if (gcsController == null)
			{
				global::GCS.GCS.GCSBase learner;
				switch ((string)cmbAlgorithm.SelectedItem)
				{
					case LineCommandController.ALG_SGCS:
						learner = new sGCS.sGCS(settings);
						break;
					case LineCommandController.ALG_FGCS:
						learner = new fGCS.FGCS(settings);
						break;
					// ALG_GCS, and any other item, gets the plain GCS learner.
					default:
						learner = new global::GCS.GCS.GCS(settings);
						break;
				}
				gcsController = new GCSController(learner);
				gcsController.OnChanged += new ChangedEventHandler(this.refreshRules);
				// These events fire on the worker thread, so each handler only posts its work with
				// BeginInvoke.
				learner.onStepEnded += learner_onStepEnded;
				learner.onExampleProcessingEnded += learner_onExampleProcessingEnded;
				learner.onIterationEnded += learner_onIterationEnded;
				learner.onLearningEnded += learner_onLearningEnded;
				// Shows the new learner's grammar at once, which also refreshes the buttons.
				refreshRules(gcsController);
			}
			return gcsController;
		}

		private void refreshRules(GCSController controller)
		{
			lstRules.Items.Clear();
			foreach (Rule rule in controller.getGCS().getGrammar().Rules)
				lstRules.Items.Add(rule.ToString());
			updateControls();
		}

		/// <summary>
		/// Learn needs a learning set; Test and Save grammar a grammar; Save parse trees and the
		/// ROC test (sGCS only) a learning run; nothing runs while the learner is busy.
		/// </summary>
		private void updateControls()
		{
			bool idle = worker == null;
			// False while there is no controller, so Test and Save grammar stay disabled before a
			// learner exists.
			bool hasGrammar = gcsController != null && !gcsController.getGCS().getGrammar().isGrammarEmpty();
			// All buttons and the combo box first follow idle; the lines below narrow the ones
			// that need more.
			foreach (Control control in Controls)
				if (control is Button || control is ComboBox)
					control.Enabled = idle;
			btnLearn.Enabled = idle && learningSet != null;
			btnTest.Enabled = btnSaveGrammar.Enabled = idle && hasGrammar;
			btnSaveTrees.Enabled = idle && learned;
			// The ROC sweep needs an sGCS learner; with GCS or fGCS the button stays off.
			btnROC.Enabled = idle && learned && gcsController.getGCS() is sGCS.sGCS;
		}

		private void newLearner()
		{
			gcsController = null;
			learned = false;
			// The rules are cleared by hand, since no controller is left to refresh them.
			lstRules.Items.Clear();
			updateControls();
		}

		private void cmbAlgorithm_SelectedIndexChanged(object sender, EventArgs e)
		{
			newLearner();
		}

		private void setLearningSet(TestData data)
		{
			learningSet = data;
			updateControls();
			lblStatus.Text = data.getName() + ": " + data.getTestData().Count + " examples";
		}

		private void btnLoadSet_Click(object sender, EventArgs e)
		{
			string file = chooseFile(dlgOpen, "Abbadingo sets (*.txt)|*.txt|All files (*.*)|*.*");
			if (file != null)
				setLearningSet(new AbbadingoFormatDBLoader(file));
		}

		private void btnLoadGenRGenS_Click(object sender, EventArgs e)
		{
			string file = chooseFile(dlgOpen, "GenRGenS sets (*.txt)|*.txt|All files (*.*)|*.*");
			if (file != null)
				setLearningSet(new GenRGenSLoader(file));
		}

		private void btnLoadAmyloid_Click(object sender, EventArgs e)
		{
			// Needs no file, so no dialog is shown.
			setLearningSet(new AmyloidDBLoader());
		}

		/// <summary>
		/// Learns off the window's thread: terminal symbols from the data and a fresh grammar, unless
		/// a grammar is loaded or learned already, which is learned on.
		/// </summary>
		private void btnLearn_Click(object sender, EventArgs e)
		{
			// Captured so that the end of the run reports to this controller.
			GCSController controller = getController();
			global::GCS.GCS.GCSBase learner = controller.getGCS();
			learner.setTestData(learningSet);
			// A grammar is learned on while its terminals cover the set; otherwise, as on the
			// command line, the terminals come from the data.
			Grammar grammar = learner.getGrammar();
			// Example: with terminals a and b, a set containing "abc" has c with no matching
			// terminal, so the grammar is cleared and rebuilt from the data; an empty rule set is
			// rebuilt too.
			if (grammar.Rules.Count == 0 || learningSet.getTestData().Exists(example => example.Sequence.Any(c => Symbol.findSymbolByString(grammar.TerminalSymbols, c) == null)))
			{
				grammar.clearGrammar();
				grammar.generateTerminalSymbolsFromDataSet(learningSet);
				learner.resetGrammar();
			}
			prgLearning.Value = 0;
			worker = new Thread(() =>
			{
				string report = null;
				try
				{
					Result result = learner.process(true);
					result.LearningSetName = learningSet.getName();
					// The report is taken as a file path by learningEnded.
					report = new VisGenerator().saveViz(learner.GetType(), result);
				}
				catch (Exception ex)
				{
					// A failure still reaches learningEnded, so worker is cleared and the buttons
					// come back.
					report = "Learning failed: " + ex.Message;
				}
				BeginInvoke(new Action(() => learningEnded(controller, report)));
			});
			// A background thread does not keep the process alive after the window closes.
			worker.IsBackground = true;
			worker.Start();
			// worker is set first, so every button is disabled during the run.
			updateControls();
		}

		private void learningEnded(GCSController controller, string report)
		{
			// A report that names an existing file is shown as its full path; any other text, such
			// as a failure message, is shown as is.
			txtReport.Text = File.Exists(report) ? Path.GetFullPath(report) : report;
			// Cleared before grammarModified, so the refresh that follows enables the buttons
			// again.
			worker = null;
			learned = true;
			controller.grammarModified();
		}

		private void learner_onStepEnded(int step, int stepNumber)
		{
			BeginInvoke(new Action(() =>
			{
				// A ProgressBar throws if Value exceeds Maximum; example: 0 steps gives Maximum 1,
				// and step 12 of 10 shows 10.
				prgLearning.Maximum = Math.Max(stepNumber, 1);
				prgLearning.Value = Math.Min(step, prgLearning.Maximum);
				lblStatus.Text = "Step " + step + " of " + stepNumber;
			}));
		}

		private void learner_onExampleProcessingEnded(TestExample example, bool parsed, int exampleNo, int examplesNumber)
		{
			// exampleNo counts from zero; the label counts from one.
			BeginInvoke(new Action(() => lblStatus.Text = "Example " + (exampleNo + 1) + " of " + examplesNumber + (parsed ? ": parsed" : ": not parsed")));
		}

		private void learner_onIterationEnded(Results results, int iterationNo, int iterationsNumber)
		{
			// Each iteration's figures replace the previous ones.
			BeginInvoke(new Action(() => showResults(results)));
		}

		private void learner_onLearningEnded(Results results)
		{
			BeginInvoke(new Action(() =>
			{
				prgLearning.Value = prgLearning.Maximum;
				lblStatus.Text = "Learning ended";
				showResults(results);
			}));
		}

		/// <summary>
		/// The figures of the command line's CSV row.
		/// </summary>
		private void showResults(Results results)
		{
			StringBuilder text = new StringBuilder();
			text.AppendLine("TruePositive: " + results.truePositive);
			text.AppendLine("TrueNegative: " + results.trueNegative);
			text.AppendLine("FalsePositive: " + results.falsePositive);
			text.AppendLine("FalseNegative: " + results.falseNegative);
			text.AppendLine("Sensitivity: " + results.sensitivity);
			text.AppendLine("Specificity: " + results.specificity);
			text.AppendLine("F1: " + results.f1);
			text.AppendLine("Precision: " + results.precision);
			text.AppendLine("Fitness: " + results.fitness);
			txtResults.Text = text.ToString();
		}

		private void btnLoadSettings_Click(object sender, EventArgs e)
		{
			string file = chooseFile(dlgOpen, "Settings (*.xml)|*.xml|All files (*.*)|*.*");
			if (file != null)
			{
				settings = Settings.loadFromXml(file);
				// Drops the controller so that the next one is built with the loaded settings.
				newLearner();
				lblStatus.Text = "Settings loaded: " + Path.GetFileName(file);
			}
		}

		private void btnSaveSettings_Click(object sender, EventArgs e)
		{
			string file = chooseFile(dlgSave, "Settings (*.xml)|*.xml");
			if (file != null)
				settings.saveToXml(file);
		}

		private void btnLoadGrammar_Click(object sender, EventArgs e)
		{
			string file = chooseFile(dlgOpen, "Grammars (*.gcs)|*.gcs|All files (*.*)|*.*");
			if (file != null)
			{
				// The grammar is loaded into a fresh learner of the chosen algorithm with the
				// current settings.
				newLearner();
				GCSController controller = getController();
				new GCSSaveManager(controller.getGCS()).loadFromFile(file);
				controller.grammarModified();
			}
		}

		private void btnSaveGrammar_Click(object sender, EventArgs e)
		{
			string file = chooseFile(dlgSave, "Grammars (*.gcs)|*.gcs");
			if (file != null)
				new GCSSaveManager(gcsController.getGCS()).saveToFile(file);
		}

		private void btnTest_Click(object sender, EventArgs e)
		{
			// An empty example is ignored.
			if (txtExample.Text.Length == 0)
				return;
			bool parsed = gcsController.getGCS().parseSingleExample(new TestExample(txtExample.Text, false));
			lblTestResult.Text = parsed ? "accepted" : "rejected";
		}

		private void btnSaveTrees_Click(object sender, EventArgs e)
		{
			gcsController.getGCS().saveTrees();
			// The shown path resolves "../../trees" against the current directory.
			lblStatus.Text = "Parse trees saved in " + Path.GetFullPath("../../trees");
		}

		/// <summary>
		/// The sGCS threshold sweep, off the window's thread; it learns anew for each threshold.
		/// </summary>
		private void btnROC_Click(object sender, EventArgs e)
		{
			// Captured so the sweep and its end use the same controller.
			GCSController controller = gcsController;
			sGCSROCTest rocTest = new sGCSROCTest(controller);
			lblStatus.Text = "ROC test running...";
			worker = new Thread(() =>
			{
				rocTest.TestAll();
				rocTest.saveROCFile();
				BeginInvoke(new Action(() =>
				{
					// The window grows so that the curve's axes and labels can be read.
					ClientSize = new System.Drawing.Size(1244, 656);
					// The picture box moves to the right of the original 596-pixel-wide layout.
					picROC.SetBounds(596, 8, 640, 640);
					picROC.Image = rocTest.getROCImage();
					worker = null;
					// The sweep learned anew, so the rules shown are those of its last run.
					controller.grammarModified();
					lblStatus.Text = "ROC test: best threshold P=" + rocTest.getProbability();
				}));
			});
			worker.IsBackground = true;
			worker.Start();
			updateControls();
		}
	}
}
