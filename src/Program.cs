/*
 * Reads hits, signal trials, false alarms and noise trials from the command line into Module1,
 * then opens the results window over fixed ranges.
 */
using System;
using System.Windows.Forms;

namespace SDTSimple
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			if(args.Length < 4) {
				Console.WriteLine("usage: SDTSimple hits signal-trials false-alarms noise-trials");
				return;
			}
			// int.Parse throws on a non-integer argument, so the program ends before any window
			// opens.
			Module1.hits = int.Parse(args[0]);
			Module1.signalTrials = int.Parse(args[1]);
			Module1.falseAlarms = int.Parse(args[2]);
			Module1.noiseTrials = int.Parse(args[3]);

			DispResult form = new DispResult();
			form.InitParams(-1.0, 5.0, -2.0, 3.0);
			Application.Run(form);
		}
	}
}
