using System;
using System.Windows.Forms;
using GCS.UI;
using GCS.General;

namespace GCS
{
	static class Program
	{
		/// <summary>
		/// Главная точка входа для приложения.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// With no arguments the window opens; any argument runs a simulation from the command
			// line instead.
			if (args.Length == 0)
			{
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new GrammarWindow());
			}
			else
			{
				bool ran = new LineCommandController().runSimulationFromLine(args);
				// Mono may otherwise wait at exit after the generator's task has finished.
				Environment.Exit(ran ? 0 : 1);
			}

		}
	}
}
