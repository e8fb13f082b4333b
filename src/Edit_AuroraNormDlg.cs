/*
 * A dialog that edits a private deep copy of the shared per-column normalization table on
 * MainForm, one head and one column (0..2047) at a time. Choosing a head or column calls
 * RefreshAll, which loads that cell's four offsets, four OMR gains and four IMG gains into
 * spinners. Each spinner's ValueChanged handler clamps its value and writes it back into the copy.
 * OK swaps the copy in as the shared table and calls ProcessDataChanges. Cancel drops the copy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FentaRen.Properties;

namespace FentaRen
{
	public class Edit_AuroraNormDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Working copy that all edits go to; the shared table is untouched until OK replaces it
		/// with this object.
		/// </summary>
		MainForm.AuroraNormData NewCal;
		
		public Edit_AuroraNormDlg()
		{
			NewCal = MainForm._AuroraNormData.DeepCopy();
			
			InitializeComponent();
			
			numColumn.Value = 0;
			dropHeadNum.SelectedIndex = 0;
		}

		/// <summary>
		/// Maps a combined index to a head plus an IMG flag: indices 0 and 1 return themselves with
		/// bIMG false, 2 and 3 return 0 and 1 with bIMG true; for example index 3 gives head 1 and
		/// bIMG true.
		/// </summary>
		int GetHeadAndMode(ref Boolean bIMG)
		{
			int head = dropHeadNum.SelectedIndex;
			bIMG = false;
			if (head > 1)
			{
				head -= 2;
				bIMG = true;
			}
			return head;
		}
		
		//-----------------------------------
		// Event Handlers
		//-----------------------------------

		void numColumn_ValueChanged(object sender, System.EventArgs e)
		{
			if (numColumn.Value < 0)
				numColumn.Value = 0;

			if (numColumn.Value > 2048)
				numColumn.Value = 2048;

			// Reloads all twelve spinners so they show the newly chosen column.
			RefreshAll();
		}
		
		void numColOffset1_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			// Offsets are shown negated, so the stored value is minus the displayed one: showing
			// 10 stores -10. The result is clamped to ±255, and the int cast truncates any
			// fraction.
			decimal value = -numColOffset1.Value;
			value = Math.Min(255,value);
			value = Math.Max(-255,value);
			// The third index is the channel, 0..3, shown as Ch1..Ch4 beside the spinners.
			NewCal.ColumnOffset[head,col,0] = (int)value;
		}
		
		void numColGain1_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			// Gains are clamped to 0..10000; the label under the gain columns reads x/1000.
			decimal value = numColGain1OMR.Value;
			value = Math.Min(10000,value);
			value = Math.Max(0,value);
			NewCal.ColumnGainOMR[head,col,0] = (int)value;
		}
		void numColOffset2_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = -numColOffset2.Value;
			value = Math.Min(255,value);
			value = Math.Max(-255,value);
			NewCal.ColumnOffset[head,col,1] = (int)value;
		}

		void numColGain2_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = numColGain2OMR.Value;
			value = Math.Min(10000,value);
			value = Math.Max(0,value);
			NewCal.ColumnGainOMR[head,col,1] = (int)value;
		}
		void numColOffset3_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = -numColOffset3.Value;
			value = Math.Min(255,value);
			value = Math.Max(-255,value);
			NewCal.ColumnOffset[head,col,2] = (int)value;
		}

		void numColGain3_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = numColGain3OMR.Value;
			value = Math.Min(10000,value);
			value = Math.Max(0,value);
			NewCal.ColumnGainOMR[head,col,2] = (int)value;
		}
		void numColOffset4_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = -numColOffset4.Value;
			value = Math.Min(255,value);
			value = Math.Max(-255,value);
			NewCal.ColumnOffset[head,col,3] = (int)value;
		}

		void numColGain4_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = numColGain4OMR.Value;
			value = Math.Min(10000,value);
			value = Math.Max(0,value);
			NewCal.ColumnGainOMR[head,col,3] = (int)value;
		}
		/// <summary>
		/// IMG gains live in their own array, separate from the OMR gains, but use the same
		/// 0..10000 clamp.
		/// </summary>
		void numColGain1IMG_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = numColGain1IMG.Value;
			value = Math.Min(10000,value);
			value = Math.Max(0,value);
			NewCal.ColumnGainIMG[head,col,0] = (int)value;		
		}
		
		void numColGain2IMG_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = numColGain2IMG.Value;
			value = Math.Min(10000,value);
			value = Math.Max(0,value);
			NewCal.ColumnGainIMG[head,col,1] = (int)value;		
		}
		
		void numColGain3IMG_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = numColGain3IMG.Value;
			value = Math.Min(10000,value);
			value = Math.Max(0,value);
			NewCal.ColumnGainIMG[head,col,2] = (int)value;		
		}
		
		void numColGain4IMG_ValueChanged(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;
			decimal value = numColGain4IMG.Value;
			value = Math.Min(10000,value);
			value = Math.Max(0,value);
			NewCal.ColumnGainIMG[head,col,3] = (int)value;		
		}


		void btnPerColIdentity_Click(object sender, System.EventArgs e)
		{
			// Resets only the working copy, then reloads the spinners so they show the reset
			// values.
			NewCal.Reset();
			RefreshAll();
		}


		void btnCopyToAll_Click(object sender, System.EventArgs e)
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;

			// Copies the selected column's twelve values to every other column of the same head;
			// the other head is not touched. The selected column itself is skipped.
			for (int i=0; i<2048; i++) 
				if (col != i) 
				{
					NewCal.ColumnOffset[head,i,0] = NewCal.ColumnOffset[head,col,0];
					NewCal.ColumnOffset[head,i,1] = NewCal.ColumnOffset[head,col,1];
					NewCal.ColumnOffset[head,i,2] = NewCal.ColumnOffset[head,col,2];
					NewCal.ColumnOffset[head,i,3] = NewCal.ColumnOffset[head,col,3];

					NewCal.ColumnGainOMR[head,i,0] = NewCal.ColumnGainOMR[head,col,0];
					NewCal.ColumnGainOMR[head,i,1] = NewCal.ColumnGainOMR[head,col,1];
					NewCal.ColumnGainOMR[head,i,2] = NewCal.ColumnGainOMR[head,col,2];
					NewCal.ColumnGainOMR[head,i,3] = NewCal.ColumnGainOMR[head,col,3];

					NewCal.ColumnGainIMG[head,i,0] = NewCal.ColumnGainIMG[head,col,0];
					NewCal.ColumnGainIMG[head,i,1] = NewCal.ColumnGainIMG[head,col,1];
					NewCal.ColumnGainIMG[head,i,2] = NewCal.ColumnGainIMG[head,col,2];
					NewCal.ColumnGainIMG[head,i,3] = NewCal.ColumnGainIMG[head,col,3];
				}

			RefreshAll();
		}


		void btnOk_Click(object sender, System.EventArgs e)
		{
			// After this assignment the shared table and NewCal are the same object;
			// ProcessDataChanges then runs on it.
			MainForm._AuroraNormData = NewCal;
			MainForm._AuroraNormData.ProcessDataChanges();
			
			// Setting DialogResult lets a ShowDialog caller see OK.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Nothing is written back, so every edit stays in the discarded copy.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		void dropHeadNum_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshAll();
		}
		
		/// <summary>
		/// Setting each Value fires that spinner's ValueChanged handler, which writes the same
		/// number back (offsets are negated twice), so loading leaves the data as it was.
		/// NumericUpDown throws when Value falls outside its Minimum..Maximum. Stored offsets must
		/// therefore stay within -255..255 and gains within 0..10000.
		/// </summary>
		void RefreshAll()
		{
			int head = dropHeadNum.SelectedIndex;
			int col = (int)numColumn.Value;

			numColOffset1.Value = -NewCal.ColumnOffset[head,col,0];
			numColOffset2.Value = -NewCal.ColumnOffset[head,col,1];
			numColOffset3.Value = -NewCal.ColumnOffset[head,col,2];
			numColOffset4.Value = -NewCal.ColumnOffset[head,col,3];

			numColGain1OMR.Value = NewCal.ColumnGainOMR[head,col,0];
			numColGain2OMR.Value = NewCal.ColumnGainOMR[head,col,1];
			numColGain3OMR.Value = NewCal.ColumnGainOMR[head,col,2];
			numColGain4OMR.Value = NewCal.ColumnGainOMR[head,col,3];

			numColGain1IMG.Value = NewCal.ColumnGainIMG[head,col,0];
			numColGain2IMG.Value = NewCal.ColumnGainIMG[head,col,1];
			numColGain3IMG.Value = NewCal.ColumnGainIMG[head,col,2];
			numColGain4IMG.Value = NewCal.ColumnGainIMG[head,col,3];
		}
		
		
		/// <summary>
		/// Frees the designer component container when disposing, then lets the base Form release
		/// the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Button btnCopyToAll;
		private System.Windows.Forms.Button btnPerColIdentity;
		private System.Windows.Forms.Label labelIMG3;
		private System.Windows.Forms.Label labelIMG2;
		private System.Windows.Forms.Label labelIMG1;
		private System.Windows.Forms.Label labelOMR;
		private System.Windows.Forms.NumericUpDown numColOffset4;
		private System.Windows.Forms.NumericUpDown numColGain4OMR;
		private System.Windows.Forms.NumericUpDown numColOffset3;
		private System.Windows.Forms.NumericUpDown numColGain3OMR;
		private System.Windows.Forms.NumericUpDown numColOffset2;
		private System.Windows.Forms.NumericUpDown numColGain2OMR;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.NumericUpDown numColOffset1;
		private System.Windows.Forms.NumericUpDown numColGain1OMR;
		private System.Windows.Forms.NumericUpDown numColumn;
		private System.Windows.Forms.Label label16;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.ComboBox dropHeadNum;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.NumericUpDown numColGain4IMG;
    private System.Windows.Forms.NumericUpDown numColGain3IMG;
    private System.Windows.Forms.NumericUpDown numColGain2IMG;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.NumericUpDown numColGain1IMG;

		/// <summary>
		/// Builds the controls and wires their handlers. Offset spinners allow -255..255, gain
		/// spinners 0..10000 and the column spinner 0..2047. The head list holds two entries, Top
		/// and Bottom.
		/// </summary>
		private void InitializeComponent()
		{
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label2 = new System.Windows.Forms.Label();
      this.numColGain4IMG = new System.Windows.Forms.NumericUpDown();
      this.numColGain3IMG = new System.Windows.Forms.NumericUpDown();
      this.numColGain2IMG = new System.Windows.Forms.NumericUpDown();
      this.label3 = new System.Windows.Forms.Label();
      this.numColGain1IMG = new System.Windows.Forms.NumericUpDown();
      this.dropHeadNum = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label25 = new System.Windows.Forms.Label();
      this.btnCopyToAll = new System.Windows.Forms.Button();
      this.btnPerColIdentity = new System.Windows.Forms.Button();
      this.labelIMG3 = new System.Windows.Forms.Label();
      this.labelIMG2 = new System.Windows.Forms.Label();
      this.labelIMG1 = new System.Windows.Forms.Label();
      this.labelOMR = new System.Windows.Forms.Label();
      this.numColOffset4 = new System.Windows.Forms.NumericUpDown();
      this.numColGain4OMR = new System.Windows.Forms.NumericUpDown();
      this.numColOffset3 = new System.Windows.Forms.NumericUpDown();
      this.numColGain3OMR = new System.Windows.Forms.NumericUpDown();
      this.numColOffset2 = new System.Windows.Forms.NumericUpDown();
      this.numColGain2OMR = new System.Windows.Forms.NumericUpDown();
      this.label18 = new System.Windows.Forms.Label();
      this.label17 = new System.Windows.Forms.Label();
      this.numColOffset1 = new System.Windows.Forms.NumericUpDown();
      this.numColGain1OMR = new System.Windows.Forms.NumericUpDown();
      this.numColumn = new System.Windows.Forms.NumericUpDown();
      this.label16 = new System.Windows.Forms.Label();
      this.btnOk = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain4IMG)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain3IMG)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain2IMG)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain1IMG)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColOffset4)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain4OMR)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColOffset3)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain3OMR)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColOffset2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain2OMR)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColOffset1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain1OMR)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColumn)).BeginInit();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.numColGain4IMG);
      this.groupBox1.Controls.Add(this.numColGain3IMG);
      this.groupBox1.Controls.Add(this.numColGain2IMG);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.numColGain1IMG);
      this.groupBox1.Controls.Add(this.dropHeadNum);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.label25);
      this.groupBox1.Controls.Add(this.btnCopyToAll);
      this.groupBox1.Controls.Add(this.btnPerColIdentity);
      this.groupBox1.Controls.Add(this.labelIMG3);
      this.groupBox1.Controls.Add(this.labelIMG2);
      this.groupBox1.Controls.Add(this.labelIMG1);
      this.groupBox1.Controls.Add(this.labelOMR);
      this.groupBox1.Controls.Add(this.numColOffset4);
      this.groupBox1.Controls.Add(this.numColGain4OMR);
      this.groupBox1.Controls.Add(this.numColOffset3);
      this.groupBox1.Controls.Add(this.numColGain3OMR);
      this.groupBox1.Controls.Add(this.numColOffset2);
      this.groupBox1.Controls.Add(this.numColGain2OMR);
      this.groupBox1.Controls.Add(this.label18);
      this.groupBox1.Controls.Add(this.label17);
      this.groupBox1.Controls.Add(this.numColOffset1);
      this.groupBox1.Controls.Add(this.numColGain1OMR);
      this.groupBox1.Controls.Add(this.numColumn);
      this.groupBox1.Controls.Add(this.label16);
      this.groupBox1.Location = new System.Drawing.Point(12, 12);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(429, 164);
      this.groupBox1.TabIndex = 39;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Column-based normalizarion values";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(354, 139);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(41, 13);
      this.label2.TabIndex = 67;
      this.label2.Text = "x/1000";
      // 
      // numColGain4IMG
      // 
      this.numColGain4IMG.Location = new System.Drawing.Point(343, 111);
      this.numColGain4IMG.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.numColGain4IMG.Name = "numColGain4IMG";
      this.numColGain4IMG.Size = new System.Drawing.Size(63, 20);
      this.numColGain4IMG.TabIndex = 66;
      this.numColGain4IMG.ValueChanged += new System.EventHandler(this.numColGain4IMG_ValueChanged);
      // 
      // numColGain3IMG
      // 
      this.numColGain3IMG.Location = new System.Drawing.Point(343, 85);
      this.numColGain3IMG.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.numColGain3IMG.Name = "numColGain3IMG";
      this.numColGain3IMG.Size = new System.Drawing.Size(63, 20);
      this.numColGain3IMG.TabIndex = 65;
      this.numColGain3IMG.ValueChanged += new System.EventHandler(this.numColGain3IMG_ValueChanged);
      // 
      // numColGain2IMG
      // 
      this.numColGain2IMG.Location = new System.Drawing.Point(343, 59);
      this.numColGain2IMG.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.numColGain2IMG.Name = "numColGain2IMG";
      this.numColGain2IMG.Size = new System.Drawing.Size(63, 20);
      this.numColGain2IMG.TabIndex = 64;
      this.numColGain2IMG.ValueChanged += new System.EventHandler(this.numColGain2IMG_ValueChanged);
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(347, 16);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(52, 13);
      this.label3.TabIndex = 63;
      this.label3.Text = "Gain IMG";
      // 
      // numColGain1IMG
      // 
      this.numColGain1IMG.Location = new System.Drawing.Point(343, 32);
      this.numColGain1IMG.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.numColGain1IMG.Name = "numColGain1IMG";
      this.numColGain1IMG.Size = new System.Drawing.Size(63, 20);
      this.numColGain1IMG.TabIndex = 62;
      this.numColGain1IMG.ValueChanged += new System.EventHandler(this.numColGain1IMG_ValueChanged);
      // 
      // dropHeadNum
      // 
      this.dropHeadNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.dropHeadNum.FormattingEnabled = true;
      this.dropHeadNum.Items.AddRange(new object[] {
            "Top",
            "Bottom"});
      this.dropHeadNum.Location = new System.Drawing.Point(60, 31);
      this.dropHeadNum.Name = "dropHeadNum";
      this.dropHeadNum.Size = new System.Drawing.Size(72, 21);
      this.dropHeadNum.TabIndex = 61;
      this.dropHeadNum.SelectedIndexChanged += new System.EventHandler(this.dropHeadNum_SelectedIndexChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(9, 33);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(36, 13);
      this.label1.TabIndex = 60;
      this.label1.Text = "Head:";
      // 
      // label25
      // 
      this.label25.AutoSize = true;
      this.label25.Location = new System.Drawing.Point(282, 138);
      this.label25.Name = "label25";
      this.label25.Size = new System.Drawing.Size(41, 13);
      this.label25.TabIndex = 58;
      this.label25.Text = "x/1000";
      // 
      // btnCopyToAll
      // 
      this.btnCopyToAll.Location = new System.Drawing.Point(12, 131);
      this.btnCopyToAll.Name = "btnCopyToAll";
      this.btnCopyToAll.Size = new System.Drawing.Size(75, 23);
      this.btnCopyToAll.TabIndex = 56;
      this.btnCopyToAll.Text = "Copy -> All";
      this.btnCopyToAll.UseVisualStyleBackColor = true;
      this.btnCopyToAll.Click += new System.EventHandler(this.btnCopyToAll_Click);
      // 
      // btnPerColIdentity
      // 
      this.btnPerColIdentity.Location = new System.Drawing.Point(12, 101);
      this.btnPerColIdentity.Name = "btnPerColIdentity";
      this.btnPerColIdentity.Size = new System.Drawing.Size(75, 23);
      this.btnPerColIdentity.TabIndex = 55;
      this.btnPerColIdentity.Text = "All Identity";
      this.btnPerColIdentity.UseVisualStyleBackColor = true;
      this.btnPerColIdentity.Click += new System.EventHandler(this.btnPerColIdentity_Click);
      // 
      // labelIMG3
      // 
      this.labelIMG3.Location = new System.Drawing.Point(138, 112);
      this.labelIMG3.Name = "labelIMG3";
      this.labelIMG3.Size = new System.Drawing.Size(56, 13);
      this.labelIMG3.TabIndex = 53;
      this.labelIMG3.Text = "Ch4";
      this.labelIMG3.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // labelIMG2
      // 
      this.labelIMG2.Location = new System.Drawing.Point(138, 86);
      this.labelIMG2.Name = "labelIMG2";
      this.labelIMG2.Size = new System.Drawing.Size(56, 13);
      this.labelIMG2.TabIndex = 52;
      this.labelIMG2.Text = "Ch3";
      this.labelIMG2.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // labelIMG1
      // 
      this.labelIMG1.Location = new System.Drawing.Point(138, 60);
      this.labelIMG1.Name = "labelIMG1";
      this.labelIMG1.Size = new System.Drawing.Size(56, 13);
      this.labelIMG1.TabIndex = 51;
      this.labelIMG1.Text = "Ch2";
      this.labelIMG1.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // labelOMR
      // 
      this.labelOMR.Location = new System.Drawing.Point(138, 33);
      this.labelOMR.Name = "labelOMR";
      this.labelOMR.Size = new System.Drawing.Size(56, 13);
      this.labelOMR.TabIndex = 50;
      this.labelOMR.Text = "Ch1";
      this.labelOMR.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // numColOffset4
      // 
      this.numColOffset4.Location = new System.Drawing.Point(200, 110);
      this.numColOffset4.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
      this.numColOffset4.Minimum = new decimal(new int[] {
            255,
            0,
            0,
            -2147483648});
      this.numColOffset4.Name = "numColOffset4";
      this.numColOffset4.Size = new System.Drawing.Size(63, 20);
      this.numColOffset4.TabIndex = 47;
      this.numColOffset4.ValueChanged += new System.EventHandler(this.numColOffset4_ValueChanged);
      // 
      // numColGain4OMR
      // 
      this.numColGain4OMR.Location = new System.Drawing.Point(271, 110);
      this.numColGain4OMR.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.numColGain4OMR.Name = "numColGain4OMR";
      this.numColGain4OMR.Size = new System.Drawing.Size(63, 20);
      this.numColGain4OMR.TabIndex = 46;
      this.numColGain4OMR.ValueChanged += new System.EventHandler(this.numColGain4_ValueChanged);
      // 
      // numColOffset3
      // 
      this.numColOffset3.Location = new System.Drawing.Point(200, 84);
      this.numColOffset3.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
      this.numColOffset3.Minimum = new decimal(new int[] {
            255,
            0,
            0,
            -2147483648});
      this.numColOffset3.Name = "numColOffset3";
      this.numColOffset3.Size = new System.Drawing.Size(63, 20);
      this.numColOffset3.TabIndex = 45;
      this.numColOffset3.ValueChanged += new System.EventHandler(this.numColOffset3_ValueChanged);
      // 
      // numColGain3OMR
      // 
      this.numColGain3OMR.Location = new System.Drawing.Point(271, 84);
      this.numColGain3OMR.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.numColGain3OMR.Name = "numColGain3OMR";
      this.numColGain3OMR.Size = new System.Drawing.Size(63, 20);
      this.numColGain3OMR.TabIndex = 44;
      this.numColGain3OMR.ValueChanged += new System.EventHandler(this.numColGain3_ValueChanged);
      // 
      // numColOffset2
      // 
      this.numColOffset2.Location = new System.Drawing.Point(200, 58);
      this.numColOffset2.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
      this.numColOffset2.Minimum = new decimal(new int[] {
            255,
            0,
            0,
            -2147483648});
      this.numColOffset2.Name = "numColOffset2";
      this.numColOffset2.Size = new System.Drawing.Size(63, 20);
      this.numColOffset2.TabIndex = 43;
      this.numColOffset2.ValueChanged += new System.EventHandler(this.numColOffset2_ValueChanged);
      // 
      // numColGain2OMR
      // 
      this.numColGain2OMR.Location = new System.Drawing.Point(271, 58);
      this.numColGain2OMR.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.numColGain2OMR.Name = "numColGain2OMR";
      this.numColGain2OMR.Size = new System.Drawing.Size(63, 20);
      this.numColGain2OMR.TabIndex = 42;
      this.numColGain2OMR.ValueChanged += new System.EventHandler(this.numColGain2_ValueChanged);
      // 
      // label18
      // 
      this.label18.AutoSize = true;
      this.label18.Location = new System.Drawing.Point(273, 15);
      this.label18.Name = "label18";
      this.label18.Size = new System.Drawing.Size(57, 13);
      this.label18.TabIndex = 41;
      this.label18.Text = "Gain OMR";
      // 
      // label17
      // 
      this.label17.AutoSize = true;
      this.label17.Location = new System.Drawing.Point(212, 15);
      this.label17.Name = "label17";
      this.label17.Size = new System.Drawing.Size(35, 13);
      this.label17.TabIndex = 40;
      this.label17.Text = "Offset";
      // 
      // numColOffset1
      // 
      this.numColOffset1.Location = new System.Drawing.Point(200, 31);
      this.numColOffset1.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
      this.numColOffset1.Minimum = new decimal(new int[] {
            255,
            0,
            0,
            -2147483648});
      this.numColOffset1.Name = "numColOffset1";
      this.numColOffset1.Size = new System.Drawing.Size(63, 20);
      this.numColOffset1.TabIndex = 39;
      this.numColOffset1.ValueChanged += new System.EventHandler(this.numColOffset1_ValueChanged);
      // 
      // numColGain1OMR
      // 
      this.numColGain1OMR.Location = new System.Drawing.Point(271, 31);
      this.numColGain1OMR.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.numColGain1OMR.Name = "numColGain1OMR";
      this.numColGain1OMR.Size = new System.Drawing.Size(63, 20);
      this.numColGain1OMR.TabIndex = 38;
      this.numColGain1OMR.ValueChanged += new System.EventHandler(this.numColGain1_ValueChanged);
      // 
      // numColumn
      // 
      this.numColumn.Location = new System.Drawing.Point(60, 62);
      this.numColumn.Maximum = new decimal(new int[] {
            2047,
            0,
            0,
            0});
      this.numColumn.Name = "numColumn";
      this.numColumn.Size = new System.Drawing.Size(66, 20);
      this.numColumn.TabIndex = 36;
      this.numColumn.ValueChanged += new System.EventHandler(this.numColumn_ValueChanged);
      // 
      // label16
      // 
      this.label16.AutoSize = true;
      this.label16.Location = new System.Drawing.Point(9, 64);
      this.label16.Name = "label16";
      this.label16.Size = new System.Drawing.Size(45, 13);
      this.label16.TabIndex = 37;
      this.label16.Text = "Column:";
      // 
      // btnOk
      // 
      this.btnOk.Location = new System.Drawing.Point(146, 192);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(75, 23);
      this.btnOk.TabIndex = 40;
      this.btnOk.Text = "OK";
      this.btnOk.UseVisualStyleBackColor = true;
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Location = new System.Drawing.Point(237, 192);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 41;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
      // 
      // Edit_AuroraNormDlg
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(458, 232);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOk);
      this.Controls.Add(this.groupBox1);
      this.Name = "Edit_AuroraNormDlg";
      this.Text = "i1500c Normalization Table Editor";
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain4IMG)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain3IMG)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain2IMG)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain1IMG)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColOffset4)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain4OMR)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColOffset3)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain3OMR)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColOffset2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain2OMR)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColOffset1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColGain1OMR)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numColumn)).EndInit();
      this.ResumeLayout(false);

		}
	}
}
