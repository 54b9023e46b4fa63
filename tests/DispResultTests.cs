using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SDTSimple.Tests
{
	// The form is shown, as the start shows it: Button.PerformClick does nothing on a hidden form.
	public class DispResultTests : IDisposable
	{
		private DispResult form;

		public DispResultTests()
		{
			Module1.hits = 80;
			Module1.signalTrials = 100;
			Module1.falseAlarms = 20;
			Module1.noiseTrials = 100;
			form = new DispResult();
			form.InitParams(-1.0, 5.0, -2.0, 3.0);
			form.Show();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		private void Click(string name)
		{
			((Button)form.Controls[name]).PerformClick();
		}

		private bool Enabled(string name)
		{
			return form.Controls[name].Enabled;
		}

		private PictureBox Picture()
		{
			return (PictureBox)form.Controls["pictureBox1"];
		}

		// First grid index where the running sum reaches 0.5, as the plots mark the median.
		private static int Median(double[] p)
		{
			int i = 0;
			double x = p[0];
			while(x < 0.5)
				x += p[++i];
			return i;
		}

		[Fact]
		public void ReCalcComputesPosteriorOfDAndK()
		{
			Assert.True(Enabled("buttonReCalc"));
			Assert.False(Enabled("buttonDDistri"));

			Click("buttonReCalc");

			double step = 6.0 / Module1.gridSteps;
			Assert.InRange(Module1.dValue(Median(Module1.dPosterior)), 1.68 - 2 * step, 1.68 + 2 * step);
			Assert.InRange(Module1.kValue(Median(Module1.kPosterior)), 0.84 - 2 * step, 0.84 + 2 * step);
			Assert.True(Enabled("buttonDDistri") && Enabled("buttonKDistri") && Enabled("buttonSave"));
			Assert.False(Enabled("buttonReCalc"));
			Assert.NotNull(Picture().Image);
		}

		[Fact]
		public void ReCalcOnThousandsOfTrialsDoesNotUnderflow()
		{
			Module1.hits = 800;
			Module1.signalTrials = 1000;
			Module1.falseAlarms = 200;
			Module1.noiseTrials = 1000;
			Click("buttonReCalc");

			Assert.InRange(Module1.dValue(Median(Module1.dPosterior)), 1.56, 1.80);
			Assert.InRange(Module1.kValue(Median(Module1.kPosterior)), 0.75, 0.95);
		}

		[Fact]
		public void PhiKeepsItsPrecisionInTheTails()
		{
			Assert.Equal(0.5, Module1.phi(0.0), 7);
			Assert.Equal(0.9750021048517795, Module1.phi(1.96), 7);
			Assert.InRange(Module1.phi(-7.0) / 1.279812543885835e-12, 0.999999, 1.000001);
		}

		[Fact]
		public void EditingARangeAsksForReCalc()
		{
			Click("buttonReCalc");
			form.Controls["textBoxKmax"].Text = "4";

			Assert.True(Enabled("buttonReCalc"));
			Assert.False(Enabled("buttonDDistri") || Enabled("buttonKDistri") || Enabled("buttonSave"));

			// A range that is not a number is reported, and Re-Calc stays to be pressed again.
			form.Controls["textBoxDmin"].Text = "";
			ClickAnswering("buttonReCalc", null);
			Assert.True(Enabled("buttonReCalc"));
			Assert.False(Enabled("buttonDDistri"));
		}

		[Fact]
		public void DistriButtonsDrawEachPlot()
		{
			Click("buttonReCalc");
			foreach(string name in new string[] { "buttonKDistri", "buttonDDistri" }) {
				Picture().Image = null;
				Click(name);
				Assert.NotNull(Picture().Image);
			}
		}

		// Fills the file name box, if any, and returns the Save or OK button of an open window.
		private static Button Answer(Control window, string path)
		{
			Button found = null;
			foreach(Control c in window.Controls) {
				if(c is ComboBox && c.Text == "*.bmp")
					c.Text = path;
				else if(c is Button && (c.Text == "Save" || c.Text == "OK"))
					found = (Button)c;
				else if(found == null)
					found = Answer(c, path);
			}
			return found;
		}

		// The file dialog and the message box are modal: a timer answers each in turn, through
		// the controls of the window that is open over the form.
		private void ClickAnswering(string name, string path)
		{
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate {
				Form open = Application.OpenForms[Application.OpenForms.Count - 1];
				Button button = open == form ? null : Answer(open, path);
				if(button != null)
					button.PerformClick();
			};
			timer.Start();
			Click(name);
			timer.Dispose();
		}

		[Fact]
		public void SaveWritesABitmapFile()
		{
			string path = Path.Combine(Path.GetTempPath(), "sdtsimple-test.bmp");
			File.Delete(path);
			Click("buttonReCalc");

			ClickAnswering("buttonSave", path);

			byte[] data = File.ReadAllBytes(path);
			Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(data, 0, 2));
		}
	}
}
