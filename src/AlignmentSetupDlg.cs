/*
 * Dialog that asks for a sheet count between 1 and 10000 and copies it into the public m_NumSheets
 * field through the ValueChanged handler. OK only closes the form, so callers read m_NumSheets
 * after it closes.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FentaRen
{
    public class AlignmentSetupDlg : Form
    {
        public int m_NumSheets;

        public AlignmentSetupDlg()
        {
            InitializeComponent();

            // Setting 5 after InitializeComponent fires numSheets_ValueChanged, so m_NumSheets
            // starts at 5 rather than 0.
            numSheets.Value = 5;
        }

        private void numSheets_ValueChanged(object sender, EventArgs e)
        {
            m_NumSheets = (int)numSheets.Value;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
		    Close();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.numSheets = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numSheets)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(77, 31);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(131, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "&Number of sheets to scan:";
            // 
            // numSheets
            // 
            this.numSheets.Location = new System.Drawing.Point(114, 56);
            this.numSheets.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numSheets.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSheets.Name = "numSheets";
            this.numSheets.Size = new System.Drawing.Size(56, 20);
            this.numSheets.TabIndex = 10;
            this.numSheets.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numSheets.ValueChanged += new System.EventHandler(this.numSheets_ValueChanged);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(105, 114);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 11;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // AlignmentSetupDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 151);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.numSheets);
            this.Controls.Add(this.label1);
            this.Name = "AlignmentSetupDlg";
            this.Text = "Alignment Setup";
            ((System.ComponentModel.ISupportInitialize)(this.numSheets)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numSheets;
        private System.Windows.Forms.Button btnOK;
        #endregion
    }
}
