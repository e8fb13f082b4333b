/*
 * Shows the scanner's sensor states in a Windows Forms window. Each of thirteen buttons turns red
 * when its bit in a status word is set and light gray when it is clear, and two labels show
 * temperature and raw thickness. Configure can relabel the first three buttons. UpdateSensorData
 * repaints every indicator from the three values passed in each call; the form keeps no readings
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FentaRen
{
    public class SensorStatusDisplay : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button StatusBit0;
        private Button StatusBit1;
        private Button StatusBit2;
        private Button PrePick;
        private Button PreHead;
        private Button PrePrint;
        private Button PostPrint;
        private Button Stacker1;
        private Button Stacker2;
        private Button Stacker3;
        private Button Stacker4;
        private Button Stacker5;
        private Button HeadAjar;
        private Label Temp;
        private Label Thickness;

        public SensorStatusDisplay()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Only revision 1 changes the button texts. Any other value, including 0, leaves the
        /// current texts as they are, so a later call with 0 does not undo an earlier call with 1.
        /// </summary>
        public void Configure(int InterfaceRev)
        {
            switch (InterfaceRev)
            {
                case 0:
                    break;

                case 1:
                    StatusBit0.Text = "Input Hopper Bottom";
                    StatusBit1.Text = "Input Hopper Top/Stack Height";
                    StatusBit2.Text = "Input Hopper Empty";
                    break;
            }
        }


        public void UpdateSensorData(uint S, uint Th, uint Te)
        {
            // Sensors 0-12 using bits in the B status response array
            StatusBit0.BackColor = (S & 0x1) > 0 ? Color.Red : Color.LightGray;
            StatusBit1.BackColor = (S & 0x2) > 0 ? Color.Red : Color.LightGray;
            StatusBit2.BackColor = (S & 0x4) > 0 ? Color.Red : Color.LightGray;
            PrePick.BackColor = (S & 0x8) > 0 ? Color.Red : Color.LightGray;
            PreHead.BackColor = (S & 0x10) > 0 ? Color.Red : Color.LightGray;
            PrePrint.BackColor = (S & 0x20) > 0 ? Color.Red : Color.LightGray;
            PostPrint.BackColor = (S & 0x40) > 0 ? Color.Red : Color.LightGray;
            Stacker1.BackColor = (S & 0x80) > 0 ? Color.Red : Color.LightGray;
            Stacker2.BackColor = (S & 0x100) > 0 ? Color.Red : Color.LightGray;
            Stacker3.BackColor = (S & 0x200) > 0 ? Color.Red : Color.LightGray;
            Stacker4.BackColor = (S & 0x400) > 0 ? Color.Red : Color.LightGray;
            Stacker5.BackColor = (S & 0x800) > 0 ? Color.Red : Color.LightGray;
            // Bit 12 is the highest bit checked, so any higher bits in S have no effect on the
            // display.
            HeadAjar.BackColor = (S & 0x1000) > 0 ? Color.Red : Color.LightGray;
            // Te is in hundredths of a degree: for example, 2537 is shown as 25.37.
            Temp.Text = String.Format("Temperature: {0} Deg C.", Te / 100.0);
            // A reading of 0 or one above 4094 is flagged red. For example, 4095 turns red and
            // 4094 does not. Any other value takes the form's own background color.
            Thickness.BackColor = (Th == 0 || Th > 4094) ? Color.Red : this.BackColor;
            Thickness.Text = String.Format("Raw Thickness: {0}", Th);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SensorStatusDisplay));

            this.StatusBit0 = new System.Windows.Forms.Button();
            this.StatusBit1 = new System.Windows.Forms.Button();
            this.StatusBit2 = new System.Windows.Forms.Button();
            this.PrePick = new System.Windows.Forms.Button();
            this.PreHead = new System.Windows.Forms.Button();
            this.PrePrint = new System.Windows.Forms.Button();
            this.PostPrint = new System.Windows.Forms.Button();
            this.Stacker1 = new System.Windows.Forms.Button();
            this.Stacker2 = new System.Windows.Forms.Button();
            this.Stacker3 = new System.Windows.Forms.Button();
            this.Stacker4 = new System.Windows.Forms.Button();
            this.Stacker5 = new System.Windows.Forms.Button();
            this.HeadAjar = new System.Windows.Forms.Button();
            this.Temp = new System.Windows.Forms.Label();
            this.Thickness = new System.Windows.Forms.Label();
            this.SuspendLayout();

            this.StatusBit0.Location = new System.Drawing.Point(13, 26);
            this.StatusBit0.Name = "StatusBit0";
            this.StatusBit0.Size = new System.Drawing.Size(259, 23);
            this.StatusBit0.TabIndex = 0;
            this.StatusBit0.Text = "Input Hopper Bottom";
            this.StatusBit0.UseVisualStyleBackColor = true;

            this.StatusBit1.Location = new System.Drawing.Point(13, 55);
            this.StatusBit1.Name = "StatusBit1";
            this.StatusBit1.Size = new System.Drawing.Size(259, 23);
            this.StatusBit1.TabIndex = 1;
            this.StatusBit1.Text = "Input Hopper Top";
            this.StatusBit1.UseVisualStyleBackColor = true;

            this.StatusBit2.Location = new System.Drawing.Point(13, 84);
            this.StatusBit2.Name = "StatusBit2";
            this.StatusBit2.Size = new System.Drawing.Size(259, 23);
            this.StatusBit2.TabIndex = 2;
            this.StatusBit2.Text = "Stack Height";
            this.StatusBit2.UseVisualStyleBackColor = true;

            this.PrePick.Location = new System.Drawing.Point(13, 113);
            this.PrePick.Name = "PrePick";
            this.PrePick.Size = new System.Drawing.Size(259, 23);
            this.PrePick.TabIndex = 3;
            this.PrePick.Text = "Pre-Pick";
            this.PrePick.UseVisualStyleBackColor = true;

            this.PreHead.Location = new System.Drawing.Point(13, 142);
            this.PreHead.Name = "PreHead";
            this.PreHead.Size = new System.Drawing.Size(259, 23);
            this.PreHead.TabIndex = 4;
            this.PreHead.Text = "Pre-Head";
            this.PreHead.UseVisualStyleBackColor = true;

            this.PrePrint.Location = new System.Drawing.Point(13, 171);
            this.PrePrint.Name = "PrePrint";
            this.PrePrint.Size = new System.Drawing.Size(259, 23);
            this.PrePrint.TabIndex = 5;
            this.PrePrint.Text = "Pre-Print";
            this.PrePrint.UseVisualStyleBackColor = true;

            this.PostPrint.Location = new System.Drawing.Point(12, 200);
            this.PostPrint.Name = "PostPrint";
            this.PostPrint.Size = new System.Drawing.Size(259, 23);
            this.PostPrint.TabIndex = 6;
            this.PostPrint.Text = "Post-Print";
            this.PostPrint.UseVisualStyleBackColor = true;

            this.Stacker1.Location = new System.Drawing.Point(12, 229);
            this.Stacker1.Name = "Stacker1";
            this.Stacker1.Size = new System.Drawing.Size(259, 23);
            this.Stacker1.TabIndex = 7;
            this.Stacker1.Text = "Stacker1";
            this.Stacker1.UseVisualStyleBackColor = true;

            this.Stacker2.Location = new System.Drawing.Point(13, 258);
            this.Stacker2.Name = "Stacker2";
            this.Stacker2.Size = new System.Drawing.Size(259, 23);
            this.Stacker2.TabIndex = 8;
            this.Stacker2.Text = "Stacker2";
            this.Stacker2.UseVisualStyleBackColor = true;

            this.Stacker3.Location = new System.Drawing.Point(13, 287);
            this.Stacker3.Name = "Stacker3";
            this.Stacker3.Size = new System.Drawing.Size(259, 23);
            this.Stacker3.TabIndex = 9;
            this.Stacker3.Text = "Stacker3";
            this.Stacker3.UseVisualStyleBackColor = true;

            this.Stacker4.Location = new System.Drawing.Point(13, 316);
            this.Stacker4.Name = "Stacker4";
            this.Stacker4.Size = new System.Drawing.Size(259, 23);
            this.Stacker4.TabIndex = 10;
            this.Stacker4.Text = "Stacker4";
            this.Stacker4.UseVisualStyleBackColor = true;

            this.Stacker5.Location = new System.Drawing.Point(13, 346);
            this.Stacker5.Name = "Stacker5";
            this.Stacker5.Size = new System.Drawing.Size(259, 23);
            this.Stacker5.TabIndex = 11;
            this.Stacker5.Text = "Stacker5";
            this.Stacker5.UseVisualStyleBackColor = true;

            this.HeadAjar.Location = new System.Drawing.Point(13, 375);
            this.HeadAjar.Name = "HeadAjar";
            this.HeadAjar.Size = new System.Drawing.Size(259, 23);
            this.HeadAjar.TabIndex = 12;
            this.HeadAjar.Text = "Head Ajar";
            this.HeadAjar.UseVisualStyleBackColor = true;

            this.Temp.AutoSize = true;
            this.Temp.Location = new System.Drawing.Point(13, 405);
            this.Temp.Name = "Temp";
            this.Temp.Size = new System.Drawing.Size(125, 13);
            this.Temp.TabIndex = 13;
            this.Temp.Text = "Temperature: (Unknown)";

            this.Thickness.AutoSize = true;
            this.Thickness.Location = new System.Drawing.Point(16, 422);
            this.Thickness.Name = "Thickness";
            this.Thickness.Size = new System.Drawing.Size(139, 13);
            this.Thickness.TabIndex = 14;
            this.Thickness.Text = "Raw Thickness: (Unknown)";

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 482);
            this.Controls.Add(this.Thickness);
            this.Controls.Add(this.Temp);
            this.Controls.Add(this.HeadAjar);
            this.Controls.Add(this.Stacker5);
            this.Controls.Add(this.Stacker4);
            this.Controls.Add(this.Stacker3);
            this.Controls.Add(this.Stacker2);
            this.Controls.Add(this.Stacker1);
            this.Controls.Add(this.PostPrint);
            this.Controls.Add(this.PrePrint);
            this.Controls.Add(this.PreHead);
            this.Controls.Add(this.PrePick);
            this.Controls.Add(this.StatusBit2);
            this.Controls.Add(this.StatusBit1);
            this.Controls.Add(this.StatusBit0);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SensorStatusDisplay";
            this.Text = "Scanner Sensor Status";

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
