/*
 * Shows a dialog for distortion-compensation settings (width and height resize percentages, X
 * shift, Y skew, per-channel shift, flip and mirror), loads them from Settings.Default, and saves
 * them back when Apply is pressed. The constructor copies the stored values into the controls. The
 * width and height handlers turn typed percentages into fractions and call ReCalculate, which
 * keeps the resulting-size label current. IDOK_Click reads the remaining fields, saves every
 * setting, and closes with DialogResult.OK. Callers then read the public fields, including
 * _NewImgSz.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FentaRen.Properties;

namespace FentaRen
{
    /// <summary>
    /// Summary description for AlterSize_Form.
    /// </summary>
    public class AlterSize_Form : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox textWidth;
        private System.Windows.Forms.TextBox textHeight;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label txtNewSize;
        private System.Windows.Forms.Button IDOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkFlip;
        private System.Windows.Forms.TextBox textOffset;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textSkew;
        private System.Windows.Forms.CheckBox checkMirror;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtPerChanShift;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The size passed to the constructor; ReCalculate scales from this and never changes it.
        /// </summary>
        private Size _OrigImgSz;

        /// <summary>
        /// Scaled result that the caller reads after the dialog closes; it starts equal to the
        /// original size.
        /// </summary>
        public Size _NewImgSz;

        /// <summary>
        /// Stored as a fraction, so 1.0 is 100%; the text boxes show it multiplied by 100.
        /// </summary>
        private double _XChange = Settings.Default.CorrectX; 
        private double _YChange = Settings.Default.CorrectY;
        public int _Offset = Settings.Default.XOffset;
        public bool _Flip = Settings.Default.Flip;
        public bool _Mirror = Settings.Default.Mirror;
        public double _Skew = Settings.Default.DeskewAmt;
        public double _PerChanShift = Settings.Default.PerChanShift;

        public AlterSize_Form(Size Sz)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.AcceptButton = IDOK;

            // Must be set before the text boxes are filled, because changing their Text may raise
            // the TextChanged handlers, which call ReCalculate using _OrigImgSz.
            _OrigImgSz = _NewImgSz =  Sz;

            this.textWidth.Text = (this._XChange * 100).ToString();
            this.textHeight.Text = (this._YChange * 100).ToString();
            this.textOffset.Text = this._Offset.ToString();
            this.textSkew.Text = this._Skew.ToString();
            this.checkFlip.Checked = this._Flip;
            this.checkMirror.Checked = this._Mirror;
            this.txtPerChanShift.Text = this._PerChanShift.ToString();

            // Runs even if no TextChanged fired, for example when the stored text matches the
            // designer default, so the label never shows the placeholder "0 x 0".
            ReCalculate();
        }

        private void textWidth_TextChanged(object sender, System.EventArgs e)
        {
            double a = 100.0;
            // If the text does not parse, such as an empty or partly typed box, the handler
            // returns and _XChange keeps its last good value; "150" becomes 1.5.
            try {
                a = double.Parse(textWidth.Text) / 100.0;
            } catch (Exception) { return; }

            _XChange = a;

            ReCalculate();
        }

        private void textHeight_TextChanged(object sender, System.EventArgs e)
        {
            // Same parse as width: unparsable text leaves _YChange as it was.
            double a = 100.0;
            try {
                a = double.Parse(textHeight.Text) / 100.0;
            } catch (Exception) { return; }

            _YChange = a;

            ReCalculate();
        }



        void ReCalculate()
        {
            // Adding 0.5 before truncating rounds to the nearest pixel for non-negative products,
            // e.g. 2048 × 0.995 = 2037.76, plus 0.5 gives 2038.
            _NewImgSz.Width = (int)((double)_OrigImgSz.Width * _XChange + 0.5f);
            _NewImgSz.Height = (int)((double)_OrigImgSz.Height * _YChange + 0.5f);

            txtNewSize.Text = string.Format("Resulting dimensions: {0} x {1}", _NewImgSz.Width, _NewImgSz.Height);
        }

        private void IDOK_Click(object sender, System.EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;

            // Flip and mirror are only read here, so unticking and closing without Apply changes
            // nothing.
            _Flip = checkFlip.Checked;
            _Mirror = checkMirror.Checked;

            // Each field that fails to parse keeps its previous value, which came from
            // Settings.Default, so a bad entry saves the old setting instead.
            try {
                this._Offset = int.Parse(textOffset.Text);
            } catch (Exception) { }

            try {
                this._Skew = double.Parse(textSkew.Text);
            } catch (Exception) { }

            try {
                this._PerChanShift = double.Parse(txtPerChanShift.Text);
            } catch (Exception) { }

            Settings.Default.CorrectX = this._XChange;
            Settings.Default.CorrectY = this._YChange;
            Settings.Default.XOffset = this._Offset;
            Settings.Default.Flip = this._Flip;
            Settings.Default.Mirror = this._Mirror;
            Settings.Default.DeskewAmt = this._Skew;
            Settings.Default.PerChanShift = _PerChanShift;
            // Persists all seven values in one Save after every field has been read.
            Settings.Default.Save();

            this.Close();
        }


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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlterSize_Form));
            this.textWidth = new System.Windows.Forms.TextBox();
            this.textHeight = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtNewSize = new System.Windows.Forms.Label();
            this.IDOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkFlip = new System.Windows.Forms.CheckBox();
            this.textOffset = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textSkew = new System.Windows.Forms.TextBox();
            this.checkMirror = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtPerChanShift = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textWidth
            // 
            this.textWidth.Location = new System.Drawing.Point(154, 14);
            this.textWidth.Name = "textWidth";
            this.textWidth.Size = new System.Drawing.Size(65, 20);
            this.textWidth.TabIndex = 0;
            this.textWidth.Text = "100.0";
            this.textWidth.TextChanged += new System.EventHandler(this.textWidth_TextChanged);
            // 
            // textHeight
            // 
            this.textHeight.Location = new System.Drawing.Point(154, 40);
            this.textHeight.Name = "textHeight";
            this.textHeight.Size = new System.Drawing.Size(65, 20);
            this.textHeight.TabIndex = 1;
            this.textHeight.Text = "100.0";
            this.textHeight.TextChanged += new System.EventHandler(this.textHeight_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(51, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "% Change in Width:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(48, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(103, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "% Change in Height:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNewSize
            // 
            this.txtNewSize.Location = new System.Drawing.Point(5, 71);
            this.txtNewSize.Name = "txtNewSize";
            this.txtNewSize.Size = new System.Drawing.Size(260, 18);
            this.txtNewSize.TabIndex = 4;
            this.txtNewSize.Text = "Resulting dimensions: 0 x 0";
            this.txtNewSize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // IDOK
            // 
            this.IDOK.Location = new System.Drawing.Point(105, 231);
            this.IDOK.Name = "IDOK";
            this.IDOK.Size = new System.Drawing.Size(75, 23);
            this.IDOK.TabIndex = 5;
            this.IDOK.Text = "&Apply";
            this.IDOK.UseVisualStyleBackColor = true;
            this.IDOK.Click += new System.EventHandler(this.IDOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtNewSize);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textHeight);
            this.groupBox1.Controls.Add(this.textWidth);
            this.groupBox1.Location = new System.Drawing.Point(7, 11);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(274, 95);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Resize";
            // 
            // checkFlip
            // 
            this.checkFlip.AutoSize = true;
            this.checkFlip.Location = new System.Drawing.Point(50, 204);
            this.checkFlip.Name = "checkFlip";
            this.checkFlip.Size = new System.Drawing.Size(74, 17);
            this.checkFlip.TabIndex = 7;
            this.checkFlip.Text = "Flip Image";
            this.checkFlip.UseVisualStyleBackColor = true;
            // 
            // textOffset
            // 
            this.textOffset.Location = new System.Drawing.Point(159, 113);
            this.textOffset.Name = "textOffset";
            this.textOffset.Size = new System.Drawing.Size(65, 20);
            this.textOffset.TabIndex = 8;
            this.textOffset.Text = "0";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(18, 112);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(138, 20);
            this.label3.TabIndex = 9;
            this.label3.Text = "X Shift (pixels):";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(15, 138);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(141, 20);
            this.label4.TabIndex = 11;
            this.label4.Text = "Y Skew (pix / line):";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textSkew
            // 
            this.textSkew.Location = new System.Drawing.Point(159, 139);
            this.textSkew.Name = "textSkew";
            this.textSkew.Size = new System.Drawing.Size(65, 20);
            this.textSkew.TabIndex = 10;
            this.textSkew.Text = "0.0";
            // 
            // checkMirror
            // 
            this.checkMirror.AutoSize = true;
            this.checkMirror.Location = new System.Drawing.Point(151, 204);
            this.checkMirror.Name = "checkMirror";
            this.checkMirror.Size = new System.Drawing.Size(84, 17);
            this.checkMirror.TabIndex = 12;
            this.checkMirror.Text = "Mirror Image";
            this.checkMirror.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(7, 166);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(148, 20);
            this.label5.TabIndex = 15;
            this.label5.Text = "Per Channel Shift (pixel fract):";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtPerChanShift
            // 
            this.txtPerChanShift.Location = new System.Drawing.Point(158, 167);
            this.txtPerChanShift.Name = "txtPerChanShift";
            this.txtPerChanShift.Size = new System.Drawing.Size(65, 20);
            this.txtPerChanShift.TabIndex = 14;
            this.txtPerChanShift.Text = "0.0";
            // 
            // AlterSize_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtPerChanShift);
            this.Controls.Add(this.checkMirror);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textSkew);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textOffset);
            this.Controls.Add(this.checkFlip);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.IDOK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AlterSize_Form";
            this.Text = "Distortion Compensation";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
