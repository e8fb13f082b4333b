/*
 * Lets the user change how the displayed image is rendered, using sliders for red, green and blue
 * shift, brightness and contrast, a grayscale check box, and a background color picker. Every
 * slider or check box change calls UpdateMatrix. UpdateMatrix combines a shift or grayscale matrix
 * with a contrast matrix and passes the resulting ColorMatrix to MainForm.SetMatrix, together with
 * a flag saying whether any setting is off its default. The constructor restores the saved values
 * while updates are halted and then sends a single matrix. SaveState writes the values back to
 * application settings.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace FentaRen
{
	public class Display_Color_Manager : Form
	{
		/// <summary>
		/// Static, so every instance shares it, and the last constructor call decides which
		/// MainForm receives matrices.
		/// </summary>
		private static MainForm _MainForm;
		/// <summary>
		/// While true, UpdateMatrix returns at once. This lets several controls change together
		/// without sending a partial matrix after each ValueChanged event, and one UpdateMatrix
		/// call follows once all are set.
		/// </summary>
		private bool _HaltUpdates;

		private System.ComponentModel.IContainer components;
		private TrackBar trackRed;
		private TrackBar trackGreen;
		private TrackBar trackBlue;
		private TrackBar trackBright;
		private TrackBar trackContrast;
		private Label label1;
		private Label txtRed;
		private Label txtGreen;
		private Label txtBlue;
		private Label txtBright;
		private Label txtCont;
		private Button btnReset;
		private CheckBox checkGrayscale;
		private Button btnColors;
		private GroupBox groupBox1;

		public Display_Color_Manager(MainForm form)
		{
			_MainForm = form;
			InitializeComponent();

			// restore the position from prior app executions
			StartPosition = FormStartPosition.Manual;
			Location = FentaRen.Properties.Settings.Default.ColorFormLocation;

			// Assigning the stored values raises ValueChanged, which still updates the labels, but
			// no matrix is sent until the last value is in place. The stored values must lie
			// within the bars' range of -100 to 100, or assigning TrackBar.Value throws.
			_HaltUpdates = true;

			trackRed.Value = FentaRen.Properties.Settings.Default.DisplayRedShift;
			trackGreen.Value = FentaRen.Properties.Settings.Default.DisplayGreenShift;
			trackBlue.Value = FentaRen.Properties.Settings.Default.DisplayBlueShift;
			trackBright.Value = FentaRen.Properties.Settings.Default.DisplayBright;
			trackContrast.Value = FentaRen.Properties.Settings.Default.DisplayContrast;
			checkGrayscale.Checked = FentaRen.Properties.Settings.Default.DisplayGrayscale;

			_HaltUpdates = false;

			UpdateMatrix();
		}

		private void UpdateMatrix()
		{
			if (_HaltUpdates)
				return;

			// Slider values from -100 to 100 become channel scales from 0 to 2, for example Red 25
			// gives 1.25. Brightness becomes an offset from -1 to 1, and contrast becomes a scale
			// from 0 to 2, for example 50 gives 1.5.
			float s1_r = ((float)trackRed.Value / 100.0f) + 1.0f;
			float s1_g = ((float)trackGreen.Value / 100.0f) + 1.0f;
			float s1_b = ((float)trackBlue.Value / 100.0f) + 1.0f;
			float sBright = (float)trackBright.Value / 100.0f;
			float sCont = ((float)trackContrast.Value + 100) / 100.0f;

			// shifting
			float[][] matrix1 = new float[5][];
			// contrast
			float[][] matrix2 = new float[5][];
			// result
			float[][] matrix3 = new float[5][];

			for (int i = 0; i < 5; i++)
			{
				matrix1[i] = new float[5];
				matrix2[i] = new float[5];
				matrix3[i] = new float[5];
			}

			// GDI+ multiplies the color as a row vector [r g b a 1] by the matrix, so rows are
			// input channels and columns are output channels. In grayscale mode each output
			// channel gets 0.3r + 0.59g + 0.11b plus brightness, and the red, green and blue
			// sliders have no effect.
			if (checkGrayscale.Checked)
			{
				#region Grayscale Color Matrix

				matrix1[0][0] = 0.3f;		// Red
				matrix1[0][1] = 0.3f;		// Red
				matrix1[0][2] = 0.3f;		// Red
				matrix1[0][3] = 0.0f;		// Red
				matrix1[0][4] = 0.0f;		// Red
				matrix1[1][0] = 0.59f;		// Green
				matrix1[1][1] = 0.59f;		// Green
				matrix1[1][2] = 0.59f;		// Green
				matrix1[1][3] = 0.0f;		// Green
				matrix1[1][4] = 0.0f;		// Green
				matrix1[2][0] = 0.11f;		// Blue
				matrix1[2][1] = 0.11f;		// Blue
				matrix1[2][2] = 0.11f;		// Blue
				matrix1[2][3] = 0.0f;		// Blue
				matrix1[2][4] = 0.0f;		// Blue
				matrix1[3][0] = 0.0f;		// Alpha
				matrix1[3][1] = 0.0f;		// Alpha
				matrix1[3][2] = 0.0f;		// Alpha
				matrix1[3][3] = 1.0f;		// Alpha
				matrix1[3][4] = 0.0f;		// Alpha
				matrix1[4][0] = sBright;	// Offset 
				matrix1[4][1] = sBright;	// Offset
				matrix1[4][2] = sBright;	// Offset
				matrix1[4][3] = 1.0f;		// Offset
				matrix1[4][4] = 1.0f;		// Offset

				#endregion
			}
			else
			{
				#region Red Shift Color Matrix

				// Each channel is scaled only by its own slider. Brightness is added through the
				// offset row.
				matrix1[0][0] = s1_r;		// Red
				matrix1[0][1] = 0.0f;		// Red
				matrix1[0][2] = 0.0f;		// Red
				matrix1[0][3] = 0.0f;		// Red
				matrix1[0][4] = 0.0f;		// Red
				matrix1[1][0] = 0.0f;		// Green
				matrix1[1][1] = s1_g;		// Green
				matrix1[1][2] = 0.0f;		// Green
				matrix1[1][3] = 0.0f;		// Green
				matrix1[1][4] = 0.0f;		// Green
				matrix1[2][0] = 0.0f;		// Blue
				matrix1[2][1] = 0.0f;		// Blue
				matrix1[2][2] = s1_b;		// Blue
				matrix1[2][3] = 0.0f;		// Blue
				matrix1[2][4] = 0.0f;		// Blue
				matrix1[3][0] = 0.0f;		// Alpha
				matrix1[3][1] = 0.0f;		// Alpha
				matrix1[3][2] = 0.0f;		// Alpha
				matrix1[3][3] = 1.0f;		// Alpha
				matrix1[3][4] = 0.0f;		// Alpha
				matrix1[4][0] = sBright;	// Offset 
				matrix1[4][1] = sBright;	// Offset
				matrix1[4][2] = sBright;	// Offset
				matrix1[4][3] = 1.0f;		// Offset
				matrix1[4][4] = 1.0f;		// Offset
				
				#endregion
			}

			#region Contrast Color Matrix

			// This offset keeps mid-gray 0.5 fixed while contrast scales around it: 0.5 * sCont +
			// 0.5 * (1 - sCont) = 0.5. With sCont = 1.5, T = -0.25.
			float T = (0.5f * (1.0f - sCont));
			matrix2[0][0] = sCont;	// Red
			matrix2[0][1] = 0.0f;	// Red
			matrix2[0][2] = 0.0f;	// Red
			matrix2[0][3] = 0.0f;	// Red
			matrix2[0][4] = 0.0f;	// Red
			matrix2[1][0] = 0.0f;	// Green
			matrix2[1][1] = sCont;	// Green
			matrix2[1][2] = 0.0f;	// Green
			matrix2[1][3] = 0.0f;	// Green
			matrix2[1][4] = 0.0f;	// Green
			matrix2[2][0] = 0.0f;	// Blue
			matrix2[2][1] = 0.0f;	// Blue
			matrix2[2][2] = sCont;	// Blue
			matrix2[2][3] = 0.0f;	// Blue
			matrix2[2][4] = 0.0f;	// Blue
			matrix2[3][0] = 0.0f;	// Alpha
			matrix2[3][1] = 0.0f;	// Alpha
			matrix2[3][2] = 0.0f;	// Alpha
			matrix2[3][3] = 1.0f;	// Alpha
			matrix2[3][4] = 0.0f;	// Alpha
			matrix2[4][0] = T;		// Offset 
			matrix2[4][1] = T;		// Offset
			matrix2[4][2] = T;		// Offset
			matrix2[4][3] = 1.0f;	// Offset
			matrix2[4][4] = 1.0f;	// Offset

			#endregion

			// The product is matrix2 × matrix1, so contrast acts on the color first and the shift
			// and brightness act after it. With contrast 50 (scale 1.5, T -0.25) and Red 25, an
			// input red of 0.8 becomes 1.2 - 0.25 = 0.95 and then 0.95 × 1.25 = 1.1875, before
			// brightness is added.
			matrix3 = MultiplyMatrix(matrix1, matrix2);
			// The second argument tells MainForm whether any slider or the check box is away from
			// its default.
			_MainForm.SetMatrix(new ColorMatrix(matrix3), AreSettingsModified());
		}

		/// <summary>
		/// Computes f2 × f1: each f3[x][y] is row x of f2 dotted with column y of f1, which is
		/// copied into column first. Both inputs must be 5×5, and neither is modified.
		/// </summary>
		private float[][] MultiplyMatrix(float[][] f1, float[][] f2)
		{
			float[][] f3 = new float[5][];
			for (int i = 0; i < 5; i++)
				f3[i] = new float[5];

			int size = 5;
			float[] column = new float[5];
			for (int y = 0; y < 5; y++)
			{
				for (int x = 0; x < 5; x++)
					column[x] = f1[x][y];

				for (int x = 0; x < 5; x++)
				{
					float[] row = f2[x];
					float sum = 0;
					for (int k = 0; k < size; k++)
						sum += row[k] * column[k];
					f3[x][y] = sum;
				}
			}

			return f3;
		}

		/// <summary>
		/// The label is updated even while _HaltUpdates is set. Only the matrix rebuild is skipped
		/// then.
		/// </summary>
		private void trackRed_ValueChanged(object sender, EventArgs e)
		{
			txtRed.Text = string.Format("Red: {0}", trackRed.Value);
			UpdateMatrix();
		}

		private void trackGreen_ValueChanged(object sender, EventArgs e)
		{
			txtGreen.Text = string.Format("Green: {0}", trackGreen.Value);
			UpdateMatrix();
		}

		private void trackBlue_ValueChanged(object sender, EventArgs e)
		{
			txtBlue.Text = string.Format("Blue: {0}", trackBlue.Value);
			UpdateMatrix();
		}

		private void trackBright_ValueChanged(object sender, EventArgs e)
		{
			txtBright.Text = string.Format("Brightness: {0}", trackBright.Value);
			UpdateMatrix();
		}

		private void trackContrast_ValueChanged(object sender, EventArgs e)
		{
			txtCont.Text = string.Format("Contrast: {0}", trackContrast.Value);
			UpdateMatrix();
		}

		/// <summary>
		/// Halting updates lets the six resets produce one matrix instead of one per control. A
		/// control that is already at its default raises no change event.
		/// </summary>
		private void btnReset_Click(object sender, EventArgs e)
		{
			_HaltUpdates = true;

			trackRed.Value = 0;
			trackGreen.Value = 0;
			trackBlue.Value = 0;
			trackBright.Value = 0;
			trackContrast.Value = 0;
			checkGrayscale.Checked = false;

			_HaltUpdates = false;

			UpdateMatrix();
		}

		private void checkGrayscale_CheckedChanged(object sender, EventArgs e)
		{
			UpdateMatrix();
		}

		/// <summary>
		/// The dialog opens showing the main form's current background color. Only OK applies the
		/// chosen color, and Cancel leaves it as it was.
		/// </summary>
		private void btnColors_Click(object sender, EventArgs e)
		{
			var dlg = new ColorDialog();
			dlg.AllowFullOpen = true;
			dlg.AnyColor = true;
			dlg.Color = _MainForm.GetBackgroundColor();
			dlg.FullOpen = true;
			dlg.ShowHelp = true;
			dlg.SolidColorOnly = false;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				_MainForm.SetBackgroundColor(dlg.Color);
			}

			// ColorDialog holds native resources, so it is disposed after each use.
			dlg.Dispose();
		}

		/// <summary>
		/// Returns false only when every slider is 0 and grayscale is off, which are the values
		/// Reset sets.
		/// </summary>
		public bool AreSettingsModified()
		{
			if ((trackRed.Value != 0) || 
				(trackGreen.Value != 0) || 
				(trackBlue.Value != 0) || 
				(trackBright.Value != 0) || 
				(trackContrast.Value != 0) || 
				(checkGrayscale.Checked))
				return true;

			return false;
		}

		/// <summary>
		/// Saves the window location and all six control values, then calls Save so they persist
		/// and the constructor can restore them next time.
		/// </summary>
		public void SaveState()
		{
			FentaRen.Properties.Settings.Default.ColorFormLocation = Location;

			FentaRen.Properties.Settings.Default.DisplayRedShift = trackRed.Value;
			FentaRen.Properties.Settings.Default.DisplayGreenShift = trackGreen.Value;
			FentaRen.Properties.Settings.Default.DisplayBlueShift = trackBlue.Value;
			FentaRen.Properties.Settings.Default.DisplayBright = trackBright.Value;
			FentaRen.Properties.Settings.Default.DisplayContrast = trackContrast.Value;
			FentaRen.Properties.Settings.Default.DisplayGrayscale = checkGrayscale.Checked;

			FentaRen.Properties.Settings.Default.Save();
		}

		private void Display_Color_Manager_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A close by the user or the program only hides the window; logoff, shutdown and the
			// application's exit close it. The same instance and its values are kept so the window
			// can be shown again.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				Hide();
				// Cancelling the close keeps the form and its handle alive, so the same instance
				// can be shown again with its slider values intact.
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.trackRed = new TrackBar();
			this.trackGreen = new TrackBar();
			this.trackBlue = new TrackBar();
			this.trackBright = new TrackBar();
			this.trackContrast = new TrackBar();
			this.label1 = new Label();
			this.txtRed = new Label();
			this.txtGreen = new Label();
			this.txtBlue = new Label();
			this.txtBright = new Label();
			this.txtCont = new Label();
			this.btnReset = new Button();
			this.checkGrayscale = new CheckBox();
			this.btnColors = new Button();
			this.groupBox1 = new GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.trackRed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackGreen)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBlue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBright)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackContrast)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// trackRed
			// 
			this.trackRed.AutoSize = false;
			this.trackRed.Location = new System.Drawing.Point(11, 69);
			this.trackRed.Maximum = 100;
			this.trackRed.Minimum = -100;
			this.trackRed.Name = "trackRed";
			this.trackRed.Size = new System.Drawing.Size(104, 24);
			this.trackRed.TabIndex = 0;
			this.trackRed.TickFrequency = 20;
			this.trackRed.ValueChanged += new System.EventHandler(this.trackRed_ValueChanged);
			// 
			// trackGreen
			// 
			this.trackGreen.AutoSize = false;
			this.trackGreen.Location = new System.Drawing.Point(11, 120);
			this.trackGreen.Maximum = 100;
			this.trackGreen.Minimum = -100;
			this.trackGreen.Name = "trackGreen";
			this.trackGreen.Size = new System.Drawing.Size(104, 24);
			this.trackGreen.TabIndex = 1;
			this.trackGreen.TickFrequency = 20;
			this.trackGreen.ValueChanged += new System.EventHandler(this.trackGreen_ValueChanged);
			// 
			// trackBlue
			// 
			this.trackBlue.AutoSize = false;
			this.trackBlue.Location = new System.Drawing.Point(11, 171);
			this.trackBlue.Maximum = 100;
			this.trackBlue.Minimum = -100;
			this.trackBlue.Name = "trackBlue";
			this.trackBlue.Size = new System.Drawing.Size(104, 24);
			this.trackBlue.TabIndex = 2;
			this.trackBlue.TickFrequency = 20;
			this.trackBlue.ValueChanged += new System.EventHandler(this.trackBlue_ValueChanged);
			// 
			// trackBright
			// 
			this.trackBright.AutoSize = false;
			this.trackBright.Location = new System.Drawing.Point(126, 69);
			this.trackBright.Maximum = 100;
			this.trackBright.Minimum = -100;
			this.trackBright.Name = "trackBright";
			this.trackBright.Size = new System.Drawing.Size(104, 24);
			this.trackBright.TabIndex = 3;
			this.trackBright.TickFrequency = 20;
			this.trackBright.ValueChanged += new System.EventHandler(this.trackBright_ValueChanged);
			// 
			// trackContrast
			// 
			this.trackContrast.AutoSize = false;
			this.trackContrast.Location = new System.Drawing.Point(126, 120);
			this.trackContrast.Maximum = 100;
			this.trackContrast.Minimum = -100;
			this.trackContrast.Name = "trackContrast";
			this.trackContrast.Size = new System.Drawing.Size(104, 24);
			this.trackContrast.TabIndex = 4;
			this.trackContrast.TickFrequency = 20;
			this.trackContrast.ValueChanged += new System.EventHandler(this.trackContrast_ValueChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(11, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(234, 28);
			this.label1.TabIndex = 5;
			this.label1.Text = "Note: These settings only control the how the displayed image is rendered.";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtRed
			// 
			this.txtRed.Location = new System.Drawing.Point(18, 53);
			this.txtRed.Name = "txtRed";
			this.txtRed.Size = new System.Drawing.Size(97, 13);
			this.txtRed.TabIndex = 6;
			this.txtRed.Text = "Red: 0";
			this.txtRed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtGreen
			// 
			this.txtGreen.Location = new System.Drawing.Point(18, 104);
			this.txtGreen.Name = "txtGreen";
			this.txtGreen.Size = new System.Drawing.Size(97, 13);
			this.txtGreen.TabIndex = 7;
			this.txtGreen.Text = "Green: 0";
			this.txtGreen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtBlue
			// 
			this.txtBlue.Location = new System.Drawing.Point(18, 155);
			this.txtBlue.Name = "txtBlue";
			this.txtBlue.Size = new System.Drawing.Size(97, 13);
			this.txtBlue.TabIndex = 8;
			this.txtBlue.Text = "Blue: 0";
			this.txtBlue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtBright
			// 
			this.txtBright.Location = new System.Drawing.Point(130, 53);
			this.txtBright.Name = "txtBright";
			this.txtBright.Size = new System.Drawing.Size(97, 13);
			this.txtBright.TabIndex = 9;
			this.txtBright.Text = "Brightness: 0";
			this.txtBright.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtCont
			// 
			this.txtCont.Location = new System.Drawing.Point(130, 104);
			this.txtCont.Name = "txtCont";
			this.txtCont.Size = new System.Drawing.Size(97, 13);
			this.txtCont.TabIndex = 10;
			this.txtCont.Text = "Contrast: 0";
			this.txtCont.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnReset
			// 
			this.btnReset.Location = new System.Drawing.Point(134, 189);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(75, 23);
			this.btnReset.TabIndex = 11;
			this.btnReset.Text = "Reset";
			this.btnReset.UseVisualStyleBackColor = true;
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// checkGrayscale
			// 
			this.checkGrayscale.AutoSize = true;
			this.checkGrayscale.Location = new System.Drawing.Point(133, 164);
			this.checkGrayscale.Name = "checkGrayscale";
			this.checkGrayscale.Size = new System.Drawing.Size(105, 17);
			this.checkGrayscale.TabIndex = 12;
			this.checkGrayscale.Text = "NTSC Grayscale";
			this.checkGrayscale.UseVisualStyleBackColor = true;
			this.checkGrayscale.CheckedChanged += new System.EventHandler(this.checkGrayscale_CheckedChanged);
			// 
			// btnColors
			// 
			this.btnColors.Location = new System.Drawing.Point(47, 233);
			this.btnColors.Name = "btnColors";
			this.btnColors.Size = new System.Drawing.Size(171, 23);
			this.btnColors.TabIndex = 13;
			this.btnColors.Text = "Image Background Color...";
			this.btnColors.UseVisualStyleBackColor = true;
			this.btnColors.Click += new System.EventHandler(this.btnColors_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnReset);
			this.groupBox1.Location = new System.Drawing.Point(5, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(251, 221);
			this.groupBox1.TabIndex = 14;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Display:";
			// 
			// Display_Color_Manager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(264, 260);
			this.Controls.Add(this.btnColors);
			this.Controls.Add(this.checkGrayscale);
			this.Controls.Add(this.txtCont);
			this.Controls.Add(this.txtBright);
			this.Controls.Add(this.txtBlue);
			this.Controls.Add(this.txtGreen);
			this.Controls.Add(this.txtRed);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.trackContrast);
			this.Controls.Add(this.trackBright);
			this.Controls.Add(this.trackBlue);
			this.Controls.Add(this.trackGreen);
			this.Controls.Add(this.trackRed);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "Display_Color_Manager";
			this.Text = "Display Color Settings";
			this.FormClosing += new FormClosingEventHandler(this.Display_Color_Manager_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.trackRed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackGreen)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBlue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBright)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackContrast)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
