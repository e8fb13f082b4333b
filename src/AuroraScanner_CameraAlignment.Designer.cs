namespace FentaRen
{
    partial class AuroraScanner_CameraAlignment
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.picTopCamera = new System.Windows.Forms.PictureBox();
            this.picBottomCamera = new System.Windows.Forms.PictureBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.picZoomTopCam = new System.Windows.Forms.PictureBox();
            this.picZoomBottomCamRight = new System.Windows.Forms.PictureBox();
            this.picZoomTopCamRight = new System.Windows.Forms.PictureBox();
            this.picZoomBottomCam = new System.Windows.Forms.PictureBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.comboSrc = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picTopCamera)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBottomCamera)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picZoomTopCam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picZoomBottomCamRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picZoomTopCamRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picZoomBottomCam)).BeginInit();
            this.SuspendLayout();
            // 
            // picTopCamera
            // 
            this.picTopCamera.BackColor = System.Drawing.SystemColors.Control;
            this.picTopCamera.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picTopCamera.ErrorImage = null;
            this.picTopCamera.InitialImage = null;
            this.picTopCamera.Location = new System.Drawing.Point(25, 47);
            this.picTopCamera.Name = "picTopCamera";
            this.picTopCamera.Size = new System.Drawing.Size(902, 152);
            this.picTopCamera.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picTopCamera.TabIndex = 0;
            this.picTopCamera.TabStop = false;
            // 
            // picBottomCamera
            // 
            this.picBottomCamera.BackColor = System.Drawing.SystemColors.Control;
            this.picBottomCamera.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picBottomCamera.Location = new System.Drawing.Point(24, 246);
            this.picBottomCamera.Name = "picBottomCamera";
            this.picBottomCamera.Size = new System.Drawing.Size(902, 152);
            this.picBottomCamera.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picBottomCamera.TabIndex = 1;
            this.picBottomCamera.TabStop = false;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.CausesValidation = false;
            this.btnClose.Location = new System.Drawing.Point(437, 544);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Interval = 2000;
            this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(12, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(925, 195);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Top Camera";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(741, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(51, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Outboard";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(443, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Center";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(146, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Inboard";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(12, 214);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(925, 195);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Bottom Camera";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(741, 16);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(51, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Outboard";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(443, 16);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Center";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(146, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Inboard";
            // 
            // picZoomTopCam
            // 
            this.picZoomTopCam.BackColor = System.Drawing.SystemColors.Control;
            this.picZoomTopCam.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picZoomTopCam.ErrorImage = null;
            this.picZoomTopCam.InitialImage = null;
            this.picZoomTopCam.Location = new System.Drawing.Point(25, 440);
            this.picZoomTopCam.Name = "picZoomTopCam";
            this.picZoomTopCam.Size = new System.Drawing.Size(179, 127);
            this.picZoomTopCam.TabIndex = 6;
            this.picZoomTopCam.TabStop = false;
            // 
            // picZoomBottomCamRight
            // 
            this.picZoomBottomCamRight.BackColor = System.Drawing.SystemColors.Control;
            this.picZoomBottomCamRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picZoomBottomCamRight.Location = new System.Drawing.Point(746, 440);
            this.picZoomBottomCamRight.Name = "picZoomBottomCamRight";
            this.picZoomBottomCamRight.Size = new System.Drawing.Size(179, 127);
            this.picZoomBottomCamRight.TabIndex = 7;
            this.picZoomBottomCamRight.TabStop = false;
            // 
            // picZoomTopCamRight
            // 
            this.picZoomTopCamRight.BackColor = System.Drawing.SystemColors.Control;
            this.picZoomTopCamRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picZoomTopCamRight.ErrorImage = null;
            this.picZoomTopCamRight.InitialImage = null;
            this.picZoomTopCamRight.Location = new System.Drawing.Point(222, 440);
            this.picZoomTopCamRight.Name = "picZoomTopCamRight";
            this.picZoomTopCamRight.Size = new System.Drawing.Size(179, 127);
            this.picZoomTopCamRight.TabIndex = 8;
            this.picZoomTopCamRight.TabStop = false;
            // 
            // picZoomBottomCam
            // 
            this.picZoomBottomCam.BackColor = System.Drawing.SystemColors.Control;
            this.picZoomBottomCam.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picZoomBottomCam.ErrorImage = null;
            this.picZoomBottomCam.InitialImage = null;
            this.picZoomBottomCam.Location = new System.Drawing.Point(547, 440);
            this.picZoomBottomCam.Name = "picZoomBottomCam";
            this.picZoomBottomCam.Size = new System.Drawing.Size(179, 127);
            this.picZoomBottomCam.TabIndex = 9;
            this.picZoomBottomCam.TabStop = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(68, 421);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(95, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Top Inboard Zoom";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(260, 421);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(103, 13);
            this.label8.TabIndex = 11;
            this.label8.Text = "Top Outboard Zoom";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(775, 421);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(117, 13);
            this.label9.TabIndex = 13;
            this.label9.Text = "Bottom Outboard Zoom";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(583, 421);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(109, 13);
            this.label10.TabIndex = 12;
            this.label10.Text = "Bottom Inboard Zoom";
            // 
            // comboSrc
            // 
            this.comboSrc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSrc.FormattingEnabled = true;
            this.comboSrc.Items.AddRange(new object[] {
            "Red",
            "Infra Red",
            "Green",
            "Blue"});
            this.comboSrc.Location = new System.Drawing.Point(407, 441);
            this.comboSrc.Name = "comboSrc";
            this.comboSrc.Size = new System.Drawing.Size(134, 21);
            this.comboSrc.TabIndex = 14;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(453, 422);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(49, 13);
            this.label11.TabIndex = 15;
            this.label11.Text = "Channel:";
            // 
            // AuroraScanner_CameraAlignment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(949, 579);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.comboSrc);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.picZoomBottomCam);
            this.Controls.Add(this.picZoomTopCamRight);
            this.Controls.Add(this.picZoomBottomCamRight);
            this.Controls.Add(this.picZoomTopCam);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.picBottomCamera);
            this.Controls.Add(this.picTopCamera);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "AuroraScanner_CameraAlignment";
            this.Text = "iNSIGHT 1500c Interactive Camera Alignment";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AuroraScanner_CameraAlignment_FormClosing);
            this.Load += new System.EventHandler(this.AuroraScanner_CameraAlignment_Load);
            ((System.ComponentModel.ISupportInitialize)(this.picTopCamera)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBottomCamera)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picZoomTopCam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picZoomBottomCamRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picZoomTopCamRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picZoomBottomCam)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox picTopCamera;
        private System.Windows.Forms.PictureBox picBottomCamera;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Timer tmrRefresh;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox picZoomTopCam;
        private System.Windows.Forms.PictureBox picZoomBottomCamRight;
        private System.Windows.Forms.PictureBox picZoomTopCamRight;
        private System.Windows.Forms.PictureBox picZoomBottomCam;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboSrc;
        private System.Windows.Forms.Label label11;
    }
}
