namespace FentaRen
{
    partial class AuroraScannerDlg
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnCCIQ;
        private System.Windows.Forms.Button btnAlign;
        private System.Windows.Forms.Button btnScan;
        private System.Windows.Forms.Button btnNormCal;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.GroupBox grpGains;
        private System.Windows.Forms.Label lblRed;
        private System.Windows.Forms.Label lblGreen;
        private System.Windows.Forms.Label lblBlue;
        private System.Windows.Forms.Label lblIR;
        private System.Windows.Forms.Label lblTop;
        private System.Windows.Forms.Label lblBottom;
        private System.Windows.Forms.NumericUpDown numTopRed;
        private System.Windows.Forms.NumericUpDown numTopGreen;
        private System.Windows.Forms.NumericUpDown numTopBlue;
        private System.Windows.Forms.NumericUpDown numTopIR;
        private System.Windows.Forms.NumericUpDown numBottomRed;
        private System.Windows.Forms.NumericUpDown numBottomGreen;
        private System.Windows.Forms.NumericUpDown numBottomBlue;
        private System.Windows.Forms.NumericUpDown numBottomIR;
        private System.Windows.Forms.Button btnReadGains;
        private System.Windows.Forms.Button btnWriteGains;
        private System.Windows.Forms.Button btnSaveUserSet;
        private System.Windows.Forms.CheckBox chkApplyNorm;
        private System.Windows.Forms.ListBox lboxStatus;
        private System.Windows.Forms.Timer tmrPoll;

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
            this.components = new System.ComponentModel.Container();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnCCIQ = new System.Windows.Forms.Button();
            this.btnAlign = new System.Windows.Forms.Button();
            this.btnScan = new System.Windows.Forms.Button();
            this.btnNormCal = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.grpGains = new System.Windows.Forms.GroupBox();
            this.lblRed = new System.Windows.Forms.Label();
            this.lblGreen = new System.Windows.Forms.Label();
            this.lblBlue = new System.Windows.Forms.Label();
            this.lblIR = new System.Windows.Forms.Label();
            this.lblTop = new System.Windows.Forms.Label();
            this.lblBottom = new System.Windows.Forms.Label();
            this.numTopRed = new System.Windows.Forms.NumericUpDown();
            this.numTopGreen = new System.Windows.Forms.NumericUpDown();
            this.numTopBlue = new System.Windows.Forms.NumericUpDown();
            this.numTopIR = new System.Windows.Forms.NumericUpDown();
            this.numBottomRed = new System.Windows.Forms.NumericUpDown();
            this.numBottomGreen = new System.Windows.Forms.NumericUpDown();
            this.numBottomBlue = new System.Windows.Forms.NumericUpDown();
            this.numBottomIR = new System.Windows.Forms.NumericUpDown();
            this.btnReadGains = new System.Windows.Forms.Button();
            this.btnWriteGains = new System.Windows.Forms.Button();
            this.btnSaveUserSet = new System.Windows.Forms.Button();
            this.chkApplyNorm = new System.Windows.Forms.CheckBox();
            this.lboxStatus = new System.Windows.Forms.ListBox();
            this.tmrPoll = new System.Windows.Forms.Timer(this.components);
            this.grpGains.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTopRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopIR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomIR)).BeginInit();
            this.SuspendLayout();
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(12, 12);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(100, 23);
            this.btnConnect.TabIndex = 0;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // grpGains
            // 
            this.grpGains.Controls.Add(this.lblRed);
            this.grpGains.Controls.Add(this.lblGreen);
            this.grpGains.Controls.Add(this.lblBlue);
            this.grpGains.Controls.Add(this.lblIR);
            this.grpGains.Controls.Add(this.lblTop);
            this.grpGains.Controls.Add(this.lblBottom);
            this.grpGains.Controls.Add(this.numTopRed);
            this.grpGains.Controls.Add(this.numTopGreen);
            this.grpGains.Controls.Add(this.numTopBlue);
            this.grpGains.Controls.Add(this.numTopIR);
            this.grpGains.Controls.Add(this.numBottomRed);
            this.grpGains.Controls.Add(this.numBottomGreen);
            this.grpGains.Controls.Add(this.numBottomBlue);
            this.grpGains.Controls.Add(this.numBottomIR);
            this.grpGains.Controls.Add(this.btnReadGains);
            this.grpGains.Controls.Add(this.btnWriteGains);
            this.grpGains.Controls.Add(this.btnSaveUserSet);
            this.grpGains.Location = new System.Drawing.Point(12, 44);
            this.grpGains.Name = "grpGains";
            this.grpGains.Size = new System.Drawing.Size(546, 100);
            this.grpGains.TabIndex = 1;
            this.grpGains.TabStop = false;
            this.grpGains.Text = "Camera Gains";
            // 
            // lblRed
            // 
            this.lblRed.AutoSize = true;
            this.lblRed.Location = new System.Drawing.Point(60, 22);
            this.lblRed.Name = "lblRed";
            this.lblRed.TabIndex = 2;
            this.lblRed.Text = "Red";
            // 
            // lblGreen
            // 
            this.lblGreen.AutoSize = true;
            this.lblGreen.Location = new System.Drawing.Point(130, 22);
            this.lblGreen.Name = "lblGreen";
            this.lblGreen.TabIndex = 3;
            this.lblGreen.Text = "Green";
            // 
            // lblBlue
            // 
            this.lblBlue.AutoSize = true;
            this.lblBlue.Location = new System.Drawing.Point(200, 22);
            this.lblBlue.Name = "lblBlue";
            this.lblBlue.TabIndex = 4;
            this.lblBlue.Text = "Blue";
            // 
            // lblIR
            // 
            this.lblIR.AutoSize = true;
            this.lblIR.Location = new System.Drawing.Point(270, 22);
            this.lblIR.Name = "lblIR";
            this.lblIR.TabIndex = 5;
            this.lblIR.Text = "IR";
            // 
            // lblTop
            // 
            this.lblTop.AutoSize = true;
            this.lblTop.Location = new System.Drawing.Point(8, 42);
            this.lblTop.Name = "lblTop";
            this.lblTop.TabIndex = 6;
            this.lblTop.Text = "Top";
            // 
            // lblBottom
            // 
            this.lblBottom.AutoSize = true;
            this.lblBottom.Location = new System.Drawing.Point(8, 70);
            this.lblBottom.Name = "lblBottom";
            this.lblBottom.TabIndex = 7;
            this.lblBottom.Text = "Bottom";
            // 
            // numTopRed
            // 
            this.numTopRed.DecimalPlaces = 2;
            this.numTopRed.Increment = new decimal(new int[] { 1, 0, 0, 131072});
            this.numTopRed.Location = new System.Drawing.Point(60, 40);
            this.numTopRed.Maximum = new decimal(new int[] { 100, 0, 0, 0});
            this.numTopRed.Name = "numTopRed";
            this.numTopRed.Size = new System.Drawing.Size(64, 20);
            this.numTopRed.TabIndex = 8;
            // 
            // numTopGreen
            // 
            this.numTopGreen.DecimalPlaces = 2;
            this.numTopGreen.Increment = new decimal(new int[] { 1, 0, 0, 131072});
            this.numTopGreen.Location = new System.Drawing.Point(130, 40);
            this.numTopGreen.Maximum = new decimal(new int[] { 100, 0, 0, 0});
            this.numTopGreen.Name = "numTopGreen";
            this.numTopGreen.Size = new System.Drawing.Size(64, 20);
            this.numTopGreen.TabIndex = 9;
            // 
            // numTopBlue
            // 
            this.numTopBlue.DecimalPlaces = 2;
            this.numTopBlue.Increment = new decimal(new int[] { 1, 0, 0, 131072});
            this.numTopBlue.Location = new System.Drawing.Point(200, 40);
            this.numTopBlue.Maximum = new decimal(new int[] { 100, 0, 0, 0});
            this.numTopBlue.Name = "numTopBlue";
            this.numTopBlue.Size = new System.Drawing.Size(64, 20);
            this.numTopBlue.TabIndex = 10;
            // 
            // numTopIR
            // 
            this.numTopIR.DecimalPlaces = 2;
            this.numTopIR.Increment = new decimal(new int[] { 1, 0, 0, 131072});
            this.numTopIR.Location = new System.Drawing.Point(270, 40);
            this.numTopIR.Maximum = new decimal(new int[] { 100, 0, 0, 0});
            this.numTopIR.Name = "numTopIR";
            this.numTopIR.Size = new System.Drawing.Size(64, 20);
            this.numTopIR.TabIndex = 11;
            // 
            // numBottomRed
            // 
            this.numBottomRed.DecimalPlaces = 2;
            this.numBottomRed.Increment = new decimal(new int[] { 1, 0, 0, 131072});
            this.numBottomRed.Location = new System.Drawing.Point(60, 68);
            this.numBottomRed.Maximum = new decimal(new int[] { 100, 0, 0, 0});
            this.numBottomRed.Name = "numBottomRed";
            this.numBottomRed.Size = new System.Drawing.Size(64, 20);
            this.numBottomRed.TabIndex = 12;
            // 
            // numBottomGreen
            // 
            this.numBottomGreen.DecimalPlaces = 2;
            this.numBottomGreen.Increment = new decimal(new int[] { 1, 0, 0, 131072});
            this.numBottomGreen.Location = new System.Drawing.Point(130, 68);
            this.numBottomGreen.Maximum = new decimal(new int[] { 100, 0, 0, 0});
            this.numBottomGreen.Name = "numBottomGreen";
            this.numBottomGreen.Size = new System.Drawing.Size(64, 20);
            this.numBottomGreen.TabIndex = 13;
            // 
            // numBottomBlue
            // 
            this.numBottomBlue.DecimalPlaces = 2;
            this.numBottomBlue.Increment = new decimal(new int[] { 1, 0, 0, 131072});
            this.numBottomBlue.Location = new System.Drawing.Point(200, 68);
            this.numBottomBlue.Maximum = new decimal(new int[] { 100, 0, 0, 0});
            this.numBottomBlue.Name = "numBottomBlue";
            this.numBottomBlue.Size = new System.Drawing.Size(64, 20);
            this.numBottomBlue.TabIndex = 14;
            // 
            // numBottomIR
            // 
            this.numBottomIR.DecimalPlaces = 2;
            this.numBottomIR.Increment = new decimal(new int[] { 1, 0, 0, 131072});
            this.numBottomIR.Location = new System.Drawing.Point(270, 68);
            this.numBottomIR.Maximum = new decimal(new int[] { 100, 0, 0, 0});
            this.numBottomIR.Name = "numBottomIR";
            this.numBottomIR.Size = new System.Drawing.Size(64, 20);
            this.numBottomIR.TabIndex = 15;
            // 
            // btnReadGains
            // 
            this.btnReadGains.Location = new System.Drawing.Point(350, 16);
            this.btnReadGains.Name = "btnReadGains";
            this.btnReadGains.Size = new System.Drawing.Size(90, 23);
            this.btnReadGains.TabIndex = 16;
            this.btnReadGains.Text = "Read";
            this.btnReadGains.UseVisualStyleBackColor = true;
            this.btnReadGains.Click += new System.EventHandler(this.btnReadGains_Click);
            // 
            // btnWriteGains
            // 
            this.btnWriteGains.Location = new System.Drawing.Point(350, 43);
            this.btnWriteGains.Name = "btnWriteGains";
            this.btnWriteGains.Size = new System.Drawing.Size(90, 23);
            this.btnWriteGains.TabIndex = 17;
            this.btnWriteGains.Text = "Write";
            this.btnWriteGains.UseVisualStyleBackColor = true;
            this.btnWriteGains.Click += new System.EventHandler(this.btnWriteGains_Click);
            // 
            // btnSaveUserSet
            // 
            this.btnSaveUserSet.Location = new System.Drawing.Point(446, 43);
            this.btnSaveUserSet.Name = "btnSaveUserSet";
            this.btnSaveUserSet.Size = new System.Drawing.Size(90, 23);
            this.btnSaveUserSet.TabIndex = 18;
            this.btnSaveUserSet.Text = "Save User Set";
            this.btnSaveUserSet.UseVisualStyleBackColor = true;
            this.btnSaveUserSet.Click += new System.EventHandler(this.btnSaveUserSet_Click);
            // 
            // btnCCIQ
            // 
            this.btnCCIQ.Location = new System.Drawing.Point(12, 152);
            this.btnCCIQ.Name = "btnCCIQ";
            this.btnCCIQ.Size = new System.Drawing.Size(130, 23);
            this.btnCCIQ.TabIndex = 19;
            this.btnCCIQ.Text = "CCIQ Parameters...";
            this.btnCCIQ.UseVisualStyleBackColor = true;
            this.btnCCIQ.Click += new System.EventHandler(this.btnCCIQ_Click);
            // 
            // btnAlign
            // 
            this.btnAlign.Location = new System.Drawing.Point(150, 152);
            this.btnAlign.Name = "btnAlign";
            this.btnAlign.Size = new System.Drawing.Size(130, 23);
            this.btnAlign.TabIndex = 20;
            this.btnAlign.Text = "Camera Alignment...";
            this.btnAlign.UseVisualStyleBackColor = true;
            this.btnAlign.Click += new System.EventHandler(this.btnAlign_Click);
            // 
            // btnScan
            // 
            this.btnScan.Location = new System.Drawing.Point(288, 152);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(100, 23);
            this.btnScan.TabIndex = 21;
            this.btnScan.Text = "Start Scan";
            this.btnScan.UseVisualStyleBackColor = true;
            this.btnScan.Click += new System.EventHandler(this.btnScan_Click);
            // 
            // chkApplyNorm
            // 
            this.chkApplyNorm.AutoSize = true;
            this.chkApplyNorm.Location = new System.Drawing.Point(396, 156);
            this.chkApplyNorm.Name = "chkApplyNorm";
            this.chkApplyNorm.TabIndex = 22;
            this.chkApplyNorm.Text = "Apply normalization";
            this.chkApplyNorm.UseVisualStyleBackColor = true;
            // 
            // btnNormCal
            // 
            this.btnNormCal.Location = new System.Drawing.Point(12, 182);
            this.btnNormCal.Name = "btnNormCal";
            this.btnNormCal.Size = new System.Drawing.Size(150, 23);
            this.btnNormCal.TabIndex = 23;
            this.btnNormCal.Text = "Normalize && Calibrate";
            this.btnNormCal.UseVisualStyleBackColor = true;
            this.btnNormCal.Click += new System.EventHandler(this.btnNormCal_Click);
            // 
            // lboxStatus
            // 
            this.lboxStatus.FormattingEnabled = true;
            this.lboxStatus.HorizontalScrollbar = true;
            this.lboxStatus.Location = new System.Drawing.Point(12, 212);
            this.lboxStatus.Name = "lboxStatus";
            this.lboxStatus.Size = new System.Drawing.Size(546, 160);
            this.lboxStatus.TabIndex = 24;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(473, 380);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 25;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // tmrPoll
            // 
            this.tmrPoll.Interval = 20;
            this.tmrPoll.Tick += new System.EventHandler(this.tmrPoll_Tick);
            // 
            // AuroraScannerDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(570, 415);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.grpGains);
            this.Controls.Add(this.btnCCIQ);
            this.Controls.Add(this.btnAlign);
            this.Controls.Add(this.btnScan);
            this.Controls.Add(this.chkApplyNorm);
            this.Controls.Add(this.btnNormCal);
            this.Controls.Add(this.lboxStatus);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "AuroraScannerDlg";
            this.Text = "iNSIGHT 1500c Scanner";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AuroraScannerDlg_FormClosing);
            this.Load += new System.EventHandler(this.AuroraScannerDlg_Load);
            this.grpGains.ResumeLayout(false);
            this.grpGains.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numTopRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopIR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomIR)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
