/*
 * Shows a signal-detection posterior for d' and k and lets the user change their ranges.
 * InitParams fills the four range boxes. Editing any box turns Re-Calc on and turns drawing and
 * saving off. Re-Calc parses the boxes into Module1 and runs do_calc, which fills
 * Module1.dPosterior and Module1.kPosterior over the grid, turns the other buttons back on and
 * plots d'. The two draw methods set xL, xR, yB and yT, which x_pos and y_pos then use. Save
 * writes the current plot as a bitmap.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SDTSimple
{
	/// <summary>
	/// DispResult の概要の説明です。
	/// </summary>
	public partial class DispResult : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxDmin;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxDmax;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxKmin;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBoxKmax;
		private System.Windows.Forms.Button buttonDDistri;
		private System.Windows.Forms.Button buttonKDistri;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonReCalc;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		/// <summary>
		/// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// These are the pixel bounds of the plot area. DrawD_distri and DrawK_distri set them from
		/// the picture box size, and x_pos and y_pos read them. Before the first draw they are all
		/// zero.
		/// </summary>
		public double xL,xR;
		public double yB,yT;

		public DispResult()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// 使用中のすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit Dispose, not when the finalizer
			// runs.
			if( disposing )
			{
                if (components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonClose = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxDmin = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxDmax = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxKmin = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxKmax = new System.Windows.Forms.TextBox();
			this.buttonDDistri = new System.Windows.Forms.Button();
			this.buttonKDistri = new System.Windows.Forms.Button();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonReCalc = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(42, 141);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 0;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 7);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(53, 12);
			this.label1.TabIndex = 1;
			this.label1.Text = "d\'(min) = ";
			// 
			// textBoxDmin
			// 
			this.textBoxDmin.Location = new System.Drawing.Point(56, 2);
			this.textBoxDmin.Name = "textBoxDmin";
			this.textBoxDmin.Size = new System.Drawing.Size(61, 19);
			this.textBoxDmin.TabIndex = 2;
			this.textBoxDmin.TextChanged += new System.EventHandler(this.textBoxDmin_TextChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(140, 5);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 12);
			this.label2.TabIndex = 3;
			this.label2.Text = "d\'(max) = ";
			// 
			// textBoxDmax
			// 
			this.textBoxDmax.Location = new System.Drawing.Point(193, 2);
			this.textBoxDmax.Name = "textBoxDmax";
			this.textBoxDmax.Size = new System.Drawing.Size(75, 19);
			this.textBoxDmax.TabIndex = 4;
			this.textBoxDmax.TextChanged += new System.EventHandler(this.textBoxDmax_TextChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(289, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(51, 12);
			this.label3.TabIndex = 5;
			this.label3.Text = "k(min) = ";
			// 
			// textBoxKmin
			// 
			this.textBoxKmin.Location = new System.Drawing.Point(337, 0);
			this.textBoxKmin.Name = "textBoxKmin";
			this.textBoxKmin.Size = new System.Drawing.Size(65, 19);
			this.textBoxKmin.TabIndex = 6;
			this.textBoxKmin.TextChanged += new System.EventHandler(this.textBoxKmin_TextChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(437, 7);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(54, 12);
			this.label4.TabIndex = 7;
			this.label4.Text = "k(max) = ";
			// 
			// textBoxKmax
			// 
			this.textBoxKmax.Location = new System.Drawing.Point(486, 2);
			this.textBoxKmax.Name = "textBoxKmax";
			this.textBoxKmax.Size = new System.Drawing.Size(68, 19);
			this.textBoxKmax.TabIndex = 8;
			this.textBoxKmax.TextChanged += new System.EventHandler(this.textBoxKmax_TextChanged);
			// 
			// buttonDDistri
			// 
			this.buttonDDistri.Location = new System.Drawing.Point(-1, 89);
			this.buttonDDistri.Name = "buttonDDistri";
			this.buttonDDistri.Size = new System.Drawing.Size(75, 23);
			this.buttonDDistri.TabIndex = 9;
			this.buttonDDistri.Text = "d\'-distri";
			this.buttonDDistri.UseVisualStyleBackColor = true;
			this.buttonDDistri.Click += new System.EventHandler(this.buttonDDistri_Click);
			// 
			// buttonKDistri
			// 
			this.buttonKDistri.Location = new System.Drawing.Point(91, 89);
			this.buttonKDistri.Name = "buttonKDistri";
			this.buttonKDistri.Size = new System.Drawing.Size(75, 23);
			this.buttonKDistri.TabIndex = 10;
			this.buttonKDistri.Text = "k-distri";
			this.buttonKDistri.UseVisualStyleBackColor = true;
			this.buttonKDistri.Click += new System.EventHandler(this.buttonKDistri_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new System.Drawing.Point(91, 49);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(75, 23);
			this.buttonSave.TabIndex = 11;
			this.buttonSave.Text = "Save";
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonReCalc
			// 
			this.buttonReCalc.Location = new System.Drawing.Point(-1, 49);
			this.buttonReCalc.Name = "buttonReCalc";
			this.buttonReCalc.Size = new System.Drawing.Size(75, 23);
			this.buttonReCalc.TabIndex = 12;
			this.buttonReCalc.Text = "Re-Calc";
			this.buttonReCalc.UseVisualStyleBackColor = true;
			this.buttonReCalc.Click += new System.EventHandler(this.buttonReCalc_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Location = new System.Drawing.Point(291, 62);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(347, 307);
			this.pictureBox1.TabIndex = 13;
			this.pictureBox1.TabStop = false;
			// 
			// richTextBox1
			// 
			this.richTextBox1.Location = new System.Drawing.Point(-1, 182);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(167, 215);
			this.richTextBox1.TabIndex = 14;
			this.richTextBox1.Text = "";
			// 
			// DispResult
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(664, 409);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.buttonReCalc);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.buttonKDistri);
			this.Controls.Add(this.buttonDDistri);
			this.Controls.Add(this.textBoxKmax);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBoxKmin);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxDmax);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxDmin);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonClose);
			this.Name = "DispResult";
			this.Text = "Bayesian Data Analysis in SDT; Visual C++ version, by J. Doe, 2009.10";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Each assignment that changes a box's text raises its TextChanged handler. So after this
		/// call Re-Calc is enabled and drawing and saving are disabled until do_calc runs. The text
		/// uses current-culture formatting, which is the same culture TryParse reads in
		/// buttonReCalc_Click.
		/// </summary>
		public void InitParams(double dmin, double dmax, double kmin, double kmax)
		{
			double kmn, dx, km;

			dx = dmin;
			textBoxDmin.Text = dx.ToString();

			dx = dmax;
			textBoxDmax.Text = dx.ToString();

			kmn = kmin;
			textBoxKmin.Text = kmn.ToString();

			km = kmax;
			textBoxKmax.Text = km.ToString();
		}

		/// <summary>
		/// Maps a fraction of the axis to a pixel column, with 0 at xL and 1 at xR. Values outside
		/// 0..1 fall beyond the ends, which is how the axis line overhangs. For a width of 347, xL
		/// is 17.35 and xR is 329.65, so 0.5 gives 173.
		/// </summary>
		public int x_pos(double x) {
			int xx;
			xx = (int)(xL + x * (xR - xL));
			return xx;
		}

		/// <summary>
		/// Maps a fraction of the plot height to a pixel row, with 0 at yB and 1 at yT, because
		/// screen rows grow downward. The result is truncated to a whole pixel. For a height of
		/// 307, yB is 276.3 and yT is 61.4, so 0.5 gives 168.85 and then 168. Negative inputs land
		/// below the axis, where ticks and labels go.
		/// </summary>
		public double y_pos(double y) {
			double yy;
			yy = (int)(yB - y * (yB - yT));
			return yy;
		}

		public void DrawD_distri() {
			int i, ia, hpdWidth, hpdUpper;
			Graphics gr = null;
			string str;
			Font labelFont, titleFont;
			Pen pn;
			Brush br;
			Brush fill = null;
			int width,height;
			double x, sum;
			int lower, hpdLower;
			labelFont = null;
            titleFont = null;
            pn = null;
            br = null;
			str = null;

			width = pictureBox1.Width;
			height = pictureBox1.Height;

			// Disposing the previous bitmap frees its GDI+ resources before the new one takes its
			// place on every redraw.
			if(pictureBox1.Image != null)
				pictureBox1.Image.Dispose();
			pictureBox1.Image = new Bitmap(width, height);
			gr = Graphics.FromImage(pictureBox1.Image);

			fill = new SolidBrush(Color.White);
			gr.FillRectangle(fill, 0, 0, width, height);
			fill.Dispose();

			// The plot uses the middle 90% of the width and leaves 10% below the axis. The top 20%
			// is left free for the title and summary lines.
			xL = 0.05 * width;
			xR = 0.95 * width;
			yB = 0.9 * height;
			yT = 0.2 * height;

			pn = new Pen(Color.Black);
			pn.Width = 2;
			pn.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
			// The axis overhangs both ends by 2%. The end ticks at 0 and 1 carry the dMin and dMax
			// labels.
			gr.DrawLine(pn, x_pos(-0.02), (int)y_pos(0.0), x_pos(1.02), (int)y_pos(0.0));
			gr.DrawLine(pn, x_pos(0.0), (int)y_pos(0.0), x_pos(0.0), (int)y_pos(-0.02));
			gr.DrawLine(pn, x_pos(1.0), (int)y_pos(0.0), x_pos(1.0), (int)y_pos(-0.02));

			// The font size is the whole-pixel gap between y_pos(0.0) and y_pos(0.03). For a
			// height of 307 that is 276 - 269 = 7.
			labelFont = new Font("ＭＳ ゴシック", 
					   (float)(y_pos(0.0) - y_pos(0.03)));
			br = new SolidBrush(Color.Black);

			str = Module1.dMin.ToString("F2");
			SizeF sizeMin = gr.MeasureString(str, labelFont);
			// Subtracting half the measured text width centres each label under its tick.
			gr.DrawString(str, labelFont, br, x_pos(0.0) - sizeMin.Width/2, (float)y_pos(-0.03));

			str = Module1.dMax.ToString("F2");
			SizeF sizeMax = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos(1.0) - sizeMax.Width/2, (float)y_pos(-0.03));

			hpdWidth = Module1.gridSteps;
			lower = 0;
			hpdLower = 0;
			hpdUpper = 0;
			// If dPosterior[0] is 0.05 or more, the loop body never runs and both bounds stay at
			// index 0.
			x = Module1.dPosterior[0];
			// Search for the narrowest interval: for each lower index, x is the sum from index
			// 0 through lower. ia walks down from gridSteps, adding values, until the upper tail reaches
			// 0.05 - x. The pair with the smallest ia - lower is kept. The loop stops once the lower
			// tail alone reaches 0.05.
			while(x < 0.05) {
				// Example: with x = 0.01, ia steps down until the upper tail reaches 0.04. If the
				// last three entries sum to 0.045, ia ends at gridSteps - 2 and the candidate
				// interval is [lower, gridSteps - 2].
				ia = Module1.gridSteps;
				sum = Module1.dPosterior[Module1.gridSteps];
				while(sum < 0.05 - x) {
					ia = ia - 1;
					sum = sum + Module1.dPosterior[ia];
				}
				// The strict comparison keeps the earliest lower among intervals of equal width.
				if(hpdWidth > (ia - lower)) {
					hpdLower = lower;
					hpdUpper = ia;
					hpdWidth = hpdUpper - hpdLower;
				}
				lower = lower + 1;
				x = x + Module1.dPosterior[lower];
			}

			// Ticks are placed by grid index, while the label shows the d' value that dValue gives
			// for that index.
			str = Module1.dValue(hpdLower).ToString("F2");
			SizeF sizeLower = gr.MeasureString(str, labelFont);
			// Index hpdLower divided by gridSteps gives its position on the 0..1 axis, so index gridSteps falls at
			// the right axis end.
			gr.DrawString(str, labelFont, br, x_pos((double)hpdLower/(double)Module1.gridSteps) - sizeLower.Width/2, (float)y_pos(-0.03));
			gr.DrawLine(pn, x_pos((double)hpdLower/(double)Module1.gridSteps), (int)y_pos(0.0), x_pos((double)hpdLower/(double)Module1.gridSteps), (int)y_pos(-0.02));

			str = Module1.dValue(hpdUpper).ToString("F2");
			SizeF sizeUpper = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos((double)hpdUpper/(double)Module1.gridSteps) - sizeUpper.Width/2, (float)y_pos(-0.03));
			gr.DrawLine(pn, x_pos((double)hpdUpper/(double)Module1.gridSteps), (int)y_pos(0.0), x_pos((double)hpdUpper/(double)Module1.gridSteps), (int)y_pos(-0.02));

			// The median is the first index where the running sum from index 0 reaches 0.5.
			// Because do_calc normalises dPosterior to a total of 1, this loop stops inside the
			// array.
			ia = 0;
			x = Module1.dPosterior[0];
			while(x < 0.5) {
				ia = ia + 1;
				x = x + Module1.dPosterior[ia];
			}

			gr.DrawLine(pn, x_pos((double)ia/(double)Module1.gridSteps), (int)y_pos(0.0), x_pos((double)ia/(double)Module1.gridSteps), (int)y_pos(-0.02));

			str = Module1.dValue(ia).ToString("F2");
			SizeF sizeMedian = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos((double)ia/(double)Module1.gridSteps) - sizeMedian.Width/2, (float)y_pos(-0.03));

			// The title font uses the gap up to 0.05, so it is larger than the labels.
			titleFont = new Font("ＭＳ ゴシック", (float)(y_pos(0.0) - y_pos(0.05)));

			str = "Posterior Distribution of d'";
			SizeF sizeTitle = gr.MeasureString(str, titleFont);
			// The title sits at 1.25 and the summary line at 1.15. Both are above the curve's peak
			// at 1, inside the top margin.
			gr.DrawString(str, titleFont, br, x_pos(0.5) - sizeTitle.Width/2, (float)y_pos(1.25));

			str = "Median = " + Module1.dValue(ia).ToString("F2") + "     " + 
				 "95% HPD = [" + Module1.dValue(hpdLower).ToString("F2") + ", " + Module1.dValue(hpdUpper).ToString("F2") + "]";
			SizeF sizeSummary = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos(0.5) - sizeSummary.Width/2, (float)y_pos(1.15));

			// The tallest value over indices 0 to gridSteps is the divisor below, so the highest point of
			// the curve lands at y = 1.
			x = 0.0;
			for(i=0; i<(Module1.gridSteps+1); i++) {
				if(x < Module1.dPosterior[i])
					x = Module1.dPosterior[i];
			}
			// The curve is drawn wider than the axis and tick lines.
			pn.Width = 3;
			// Joins index i to index i+1, so gridSteps segments cover the gridSteps+1 points from the left axis
			// end to the right.
			for(i=0; i<Module1.gridSteps; i++) {
				gr.DrawLine(pn, x_pos((double)(i+0)/(double)Module1.gridSteps), (int)y_pos((double)Module1.dPosterior[i+0]/x),
								x_pos((double)(i+1)/(double)Module1.gridSteps), (int)y_pos((double)Module1.dPosterior[i+1]/x)); 
			}
			// Only the drawing objects are released here. The bitmap stays with pictureBox1 for
			// display and for Save.
			gr.Dispose();
			pn.Dispose();
			labelFont.Dispose();
			titleFont.Dispose();
			br.Dispose();
		}

		/// <summary>
		/// Same layout and interval search as DrawD_distri. It reads Module1.kPosterior, kMin, kMax and kValue in
		/// place of dPosterior, dMin, dMax and dValue.
		/// </summary>
		public void DrawK_distri() {
			int i, ia, hpdWidth, hpdUpper;
			Graphics gr = null;
			string str;
			Font labelFont, titleFont;
			Pen pn;
			Brush br;
			Brush fill = null;
			int width,height;
			double x, sum;
			int lower, hpdLower;
			labelFont = null;
            titleFont = null;
            pn = null;
            br = null;
			str = null;

			width = pictureBox1.Width;
			height = pictureBox1.Height;

			if(pictureBox1.Image != null)
				pictureBox1.Image.Dispose();
			pictureBox1.Image = new Bitmap(width, height);
			gr = Graphics.FromImage(pictureBox1.Image);

			fill = new SolidBrush(Color.White);
			gr.FillRectangle(fill, 0, 0, width, height);
			fill.Dispose();

			xL = 0.05 * width;
			xR = 0.95 * width;
			yB = 0.9 * height;
			yT = 0.2 * height;

			pn = new Pen(Color.Black);
			pn.Width = 2;
			pn.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
			gr.DrawLine(pn, x_pos(-0.02), (int)y_pos(0.0), x_pos(1.02), (int)y_pos(0.0));
			gr.DrawLine(pn, x_pos(0.0), (int)y_pos(0.0), x_pos(0.0), (int)y_pos(-0.02));
			gr.DrawLine(pn, x_pos(1.0), (int)y_pos(0.0), x_pos(1.0), (int)y_pos(-0.02));

			labelFont = new Font("ＭＳ ゴシック", 
					   (float)(y_pos(0.0) - y_pos(0.03)));
			br = new SolidBrush(Color.Black);

			str = Module1.kMin.ToString("F2");
			SizeF sizeMin = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos(0.0) - sizeMin.Width/2, (float)y_pos(-0.03));

			str = Module1.kMax.ToString("F2");
			SizeF sizeMax = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos(1.0) - sizeMax.Width/2, (float)y_pos(-0.03));

			hpdWidth = Module1.gridSteps;
			lower = 0;
			hpdLower = 0;
			hpdUpper = 0;
			x = Module1.kPosterior[0];
			// This is the shortest-interval search from DrawD_distri, run on kPosterior. It has
			// the same edge case: if kPosterior[0] is already 0.05 or more, both bounds stay at
			// index 0.
			while(x < 0.05) {
				ia = Module1.gridSteps;
				sum = Module1.kPosterior[Module1.gridSteps];
				while(sum < 0.05 - x) {
					ia = ia - 1;
					sum = sum + Module1.kPosterior[ia];
				}
				if(hpdWidth > (ia - lower)) {
					hpdLower = lower;
					hpdUpper = ia;
					hpdWidth = hpdUpper - hpdLower;
				}
				lower = lower + 1;
				x = x + Module1.kPosterior[lower];
			}

			str = Module1.kValue(hpdLower).ToString("F2");
			SizeF sizeLower = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos((double)hpdLower/(double)Module1.gridSteps) - sizeLower.Width/2, (float)y_pos(-0.03));
			gr.DrawLine(pn, x_pos((double)hpdLower/(double)Module1.gridSteps), (int)y_pos(0.0), x_pos((double)hpdLower/(double)Module1.gridSteps), (int)y_pos(-0.02));

			str = Module1.kValue(hpdUpper).ToString("F2");
			SizeF sizeUpper = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos((double)hpdUpper/(double)Module1.gridSteps) - sizeUpper.Width/2, (float)y_pos(-0.03));
			gr.DrawLine(pn, x_pos((double)hpdUpper/(double)Module1.gridSteps), (int)y_pos(0.0), x_pos((double)hpdUpper/(double)Module1.gridSteps), (int)y_pos(-0.02));

			// The median of k is the first index whose running sum reaches 0.5.
			ia = 0;
			x = Module1.kPosterior[0];
			while(x < 0.5) {
				ia = ia + 1;
				x = x + Module1.kPosterior[ia];
			}

			gr.DrawLine(pn, x_pos((double)ia/(double)Module1.gridSteps), (int)y_pos(0.0), x_pos((double)ia/(double)Module1.gridSteps), (int)y_pos(-0.02));

			str = Module1.kValue(ia).ToString("F2");
			SizeF sizeMedian = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos((double)ia/(double)Module1.gridSteps) - sizeMedian.Width/2, (float)y_pos(-0.03));

			titleFont = new Font("ＭＳ ゴシック", (float)(y_pos(0.0) - y_pos(0.05)));

			str = "Posterior Distribution of k";
			SizeF sizeTitle = gr.MeasureString(str, titleFont);
			gr.DrawString(str, titleFont, br, x_pos(0.5) - sizeTitle.Width/2, (float)y_pos(1.25));

			str = "Median = " + Module1.kValue(ia).ToString("F2") + "     " + 
				 "95% HPD = [" + Module1.kValue(hpdLower).ToString("F2") + ", " + Module1.kValue(hpdUpper).ToString("F2") + "]";
			SizeF sizeSummary = gr.MeasureString(str, labelFont);
			gr.DrawString(str, labelFont, br, x_pos(0.5) - sizeSummary.Width/2, (float)y_pos(1.15));

			// The largest k value is the divisor, so the curve peaks at y = 1 just as the d' plot
			// does.
			x = 0.0;
			for(i=0; i<(Module1.gridSteps+1); i++) {
				if(x < Module1.kPosterior[i])
					x = Module1.kPosterior[i];
			}
			pn.Width = 3;
			for(i=0; i<Module1.gridSteps; i++) {
				gr.DrawLine(pn, x_pos((double)(i+0)/(double)Module1.gridSteps), (int)y_pos((double)Module1.kPosterior[i+0]/x),
								x_pos((double)(i+1)/(double)Module1.gridSteps), (int)y_pos((double)Module1.kPosterior[i+1]/x)); 
			}
			gr.Dispose();
			pn.Dispose();
			labelFont.Dispose();
			titleFont.Dispose();
			br.Dispose();
		}

		/// <summary>
		/// Application.Exit ends the whole application, not just this form.
		/// </summary>
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void buttonDDistri_Click(object sender, System.EventArgs e)
		{
			DrawD_distri();
		}

		private void buttonKDistri_Click(object sender, System.EventArgs e)
		{
			DrawK_distri();
		}

		/// <summary>
		/// Any edit makes the stored posterior stale, so drawing and saving stay off until Re-Calc
		/// runs. The other three TextChanged handlers do the same.
		/// </summary>
		private void textBoxDmin_TextChanged(object sender, System.EventArgs e)
		{
			buttonReCalc.Enabled = true;
			buttonDDistri.Enabled = false;
			buttonKDistri.Enabled = false;
			buttonSave.Enabled = false;
		}

		private void textBoxDmax_TextChanged(object sender, System.EventArgs e)
		{
			buttonReCalc.Enabled = true;
			buttonDDistri.Enabled = false;
			buttonKDistri.Enabled = false;
			buttonSave.Enabled = false;
		}

		private void textBoxKmin_TextChanged(object sender, System.EventArgs e)
		{
			buttonReCalc.Enabled = true;
			buttonDDistri.Enabled = false;
			buttonKDistri.Enabled = false;
			buttonSave.Enabled = false;
		}

		private void textBoxKmax_TextChanged(object sender, System.EventArgs e)
		{
			buttonReCalc.Enabled = true;
			buttonDDistri.Enabled = false;
			buttonKDistri.Enabled = false;
			buttonSave.Enabled = false;
		}

		private void buttonReCalc_Click(object sender, System.EventArgs e)
		{
			// Double.TryParse uses the current culture. The four values are stored before do_calc
			// runs; a box it cannot read is reported instead, and nothing is computed.
			if(!Double.TryParse(textBoxDmin.Text, out Module1.dMin)
				|| !Double.TryParse(textBoxDmax.Text, out Module1.dMax)
				|| !Double.TryParse(textBoxKmin.Text, out Module1.kMin)
				|| !Double.TryParse(textBoxKmax.Text, out Module1.kMax)) {
				MessageBox.Show("Each range must be a number.");
				return;
			}
			do_calc();
		}

		/// <summary>
		/// Posterior of (d', k) on the (gridSteps+1) x (gridSteps+1) grid under the equal-variance
		/// Gaussian model with a flat prior: P(yes | signal) = Φ(d' - k), P(yes | noise) = Φ(-k),
		/// binomial likelihood of the counts. Its sums over k and over d' go to dPosterior and
		/// kPosterior.
		/// </summary>
		public void do_calc()
		{
			int i, j;
			double d, k, p, max, sum;
			// The log-likelihood table is allocated on each call with gridSteps + 1 entries per
			// side. dPosterior and kPosterior are reused, so they must hold at least gridSteps + 1
			// entries each.
			double[,] lg = new double[Module1.gridSteps + 1, Module1.gridSteps + 1];

			// Log likelihood at each grid point; 1 - Φ(x) is taken as Φ(-x).
			max = Double.NegativeInfinity;
			for(i=0; i<=Module1.gridSteps; i++) {
				d = Module1.dValue(i);
				for(j=0; j<=Module1.gridSteps; j++) {
					k = Module1.kValue(j);
					// Hits and misses use the signal trials. False alarms and correct rejections
					// use the noise trials. Each count multiplies the log of its probability.
					lg[i, j] = Module1.hits * Math.Log(Module1.phi(d - k))
						+ (Module1.signalTrials - Module1.hits) * Math.Log(Module1.phi(k - d))
						+ Module1.falseAlarms * Math.Log(Module1.phi(-k))
						+ (Module1.noiseTrials - Module1.falseAlarms) * Math.Log(Module1.phi(k));
					if(max < lg[i, j])
						max = lg[i, j];
				}
			}

			// Subtracting the largest log before exp keeps hundreds of trials from underflowing.
			Array.Clear(Module1.dPosterior, 0, Module1.gridSteps + 1);
			Array.Clear(Module1.kPosterior, 0, Module1.gridSteps + 1);
			sum = 0.0;
			for(i=0; i<=Module1.gridSteps; i++) {
				for(j=0; j<=Module1.gridSteps; j++) {
					// The grid point that holds max gives p = 1, so sum is at least 1 and the
					// later division never divides by zero.
					p = Math.Exp(lg[i, j] - max);
					// Adding p to row i of dPosterior and column j of kPosterior sums the joint
					// grid over k and over d'.
					Module1.dPosterior[i] += p;
					Module1.kPosterior[j] += p;
					sum += p;
				}
			}
			// After this division each marginal sums to 1. The HPD and median loops in both draw
			// methods rely on that to stop within the arrays.
			for(i=0; i<=Module1.gridSteps; i++) {
				Module1.dPosterior[i] /= sum;
				Module1.kPosterior[i] /= sum;
			}

			// This button state is the reverse of the TextChanged handlers. Plotting and saving
			// become available only once the posteriors match the ranges.
			buttonReCalc.Enabled = false;
			buttonDDistri.Enabled = true;
			buttonKDistri.Enabled = true;
			buttonSave.Enabled = true;
			// The d' plot appears right after each recalculation. The k plot needs its button.
			DrawD_distri();
		}

		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			saveFileDialog1.Title = "File name ?";
			// The file name field starts with the extension pattern for the user to replace.
			saveFileDialog1.FileName = "*.bmp";
			saveFileDialog1.Filter = "Bitmap file (*.bmp)|*.bmp";
			if(saveFileDialog1.ShowDialog() == DialogResult.Cancel)
				return;
			// This saves whichever plot is currently in the picture box, either d' or k.
			pictureBox1.Image.Save(saveFileDialog1.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
			MessageBox.Show("File<" + saveFileDialog1.FileName + "> was saved.");
		}
	}
}
