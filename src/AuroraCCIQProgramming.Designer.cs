namespace FentaRen
{
    partial class AuroraCCIQProgramming
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null; 
        private System.Windows.Forms.GroupBox grpLighting;
        private System.Windows.Forms.Button btnLightSave;
        private System.Windows.Forms.Button btnDefault;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnSensorSetVal;
        private System.Windows.Forms.Button btnSensorDefaults;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown ud_TopWhite;
        private System.Windows.Forms.NumericUpDown ud_BotWhite;
        private System.Windows.Forms.NumericUpDown ud_TopIR;
        private System.Windows.Forms.NumericUpDown ud_BotIR;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.NumericUpDown numBottomTrail;
        private System.Windows.Forms.NumericUpDown numTopTrail;
        private System.Windows.Forms.NumericUpDown numBottomLead;
        private System.Windows.Forms.NumericUpDown numTopLead;
        private System.Windows.Forms.Button btnRefresh;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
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
            this.grpLighting = new System.Windows.Forms.GroupBox();
            this.ud_BotIR = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.ud_TopIR = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.ud_BotWhite = new System.Windows.Forms.NumericUpDown();
            this.ud_TopWhite = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnLightSave = new System.Windows.Forms.Button();
            this.btnDefault = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.numBottomTrail = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.numTopTrail = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.numBottomLead = new System.Windows.Forms.NumericUpDown();
            this.numTopLead = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.btnSensorSetVal = new System.Windows.Forms.Button();
            this.btnSensorDefaults = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblVersion = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.grpLighting.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ud_BotIR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ud_TopIR)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ud_BotWhite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ud_TopWhite)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomTrail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopTrail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomLead)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopLead)).BeginInit();
            this.SuspendLayout();
            // 
            // grpLighting
            // 
            this.grpLighting.Controls.Add(this.ud_BotIR);
            this.grpLighting.Controls.Add(this.label6);
            this.grpLighting.Controls.Add(this.ud_TopIR);
            this.grpLighting.Controls.Add(this.label5);
            this.grpLighting.Controls.Add(this.ud_BotWhite);
            this.grpLighting.Controls.Add(this.ud_TopWhite);
            this.grpLighting.Controls.Add(this.label4);
            this.grpLighting.Controls.Add(this.label1);
            this.grpLighting.Controls.Add(this.btnLightSave);
            this.grpLighting.Controls.Add(this.btnDefault);
            this.grpLighting.Location = new System.Drawing.Point(11, 11);
            this.grpLighting.Margin = new System.Windows.Forms.Padding(2);
            this.grpLighting.Name = "grpLighting";
            this.grpLighting.Padding = new System.Windows.Forms.Padding(2);
            this.grpLighting.Size = new System.Drawing.Size(310, 101);
            this.grpLighting.TabIndex = 3;
            this.grpLighting.TabStop = false;
            this.grpLighting.Text = "LED Power Control";
            // 
            // ud_BotIR
            // 
            this.ud_BotIR.Location = new System.Drawing.Point(128, 63);
            this.ud_BotIR.Margin = new System.Windows.Forms.Padding(2);
            this.ud_BotIR.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.ud_BotIR.Name = "ud_BotIR";
            this.ud_BotIR.Size = new System.Drawing.Size(46, 20);
            this.ud_BotIR.TabIndex = 10;
            this.ud_BotIR.Value = new decimal(new int[] {
            182,
            0,
            0,
            0});
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(132, 18);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(18, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "IR";
            // 
            // ud_TopIR
            // 
            this.ud_TopIR.Location = new System.Drawing.Point(128, 42);
            this.ud_TopIR.Margin = new System.Windows.Forms.Padding(2);
            this.ud_TopIR.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.ud_TopIR.Name = "ud_TopIR";
            this.ud_TopIR.Size = new System.Drawing.Size(46, 20);
            this.ud_TopIR.TabIndex = 8;
            this.ud_TopIR.Value = new decimal(new int[] {
            182,
            0,
            0,
            0});
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(64, 18);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "White";
            // 
            // ud_BotWhite
            // 
            this.ud_BotWhite.Location = new System.Drawing.Point(64, 65);
            this.ud_BotWhite.Margin = new System.Windows.Forms.Padding(2);
            this.ud_BotWhite.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.ud_BotWhite.Name = "ud_BotWhite";
            this.ud_BotWhite.Size = new System.Drawing.Size(46, 20);
            this.ud_BotWhite.TabIndex = 6;
            this.ud_BotWhite.Value = new decimal(new int[] {
            125,
            0,
            0,
            0});
            // 
            // ud_TopWhite
            // 
            this.ud_TopWhite.Location = new System.Drawing.Point(64, 42);
            this.ud_TopWhite.Margin = new System.Windows.Forms.Padding(2);
            this.ud_TopWhite.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.ud_TopWhite.Name = "ud_TopWhite";
            this.ud_TopWhite.Size = new System.Drawing.Size(46, 20);
            this.ud_TopWhite.TabIndex = 5;
            this.ud_TopWhite.Value = new decimal(new int[] {
            125,
            0,
            0,
            0});
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 65);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Bottom";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 42);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Top";
            // 
            // btnLightSave
            // 
            this.btnLightSave.Location = new System.Drawing.Point(214, 59);
            this.btnLightSave.Margin = new System.Windows.Forms.Padding(2);
            this.btnLightSave.Name = "btnLightSave";
            this.btnLightSave.Size = new System.Drawing.Size(80, 20);
            this.btnLightSave.TabIndex = 1;
            this.btnLightSave.Text = "Write Values";
            this.btnLightSave.UseVisualStyleBackColor = true;
            this.btnLightSave.Click += new System.EventHandler(this.btnLightSave_Click);
            // 
            // btnDefault
            // 
            this.btnDefault.Location = new System.Drawing.Point(214, 34);
            this.btnDefault.Margin = new System.Windows.Forms.Padding(2);
            this.btnDefault.Name = "btnDefault";
            this.btnDefault.Size = new System.Drawing.Size(80, 20);
            this.btnDefault.TabIndex = 0;
            this.btnDefault.Text = "Set Defaults";
            this.btnDefault.UseVisualStyleBackColor = true;
            this.btnDefault.Click += new System.EventHandler(this.btnDefault_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.numBottomTrail);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.numTopTrail);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.numBottomLead);
            this.groupBox1.Controls.Add(this.numTopLead);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.btnSensorSetVal);
            this.groupBox1.Controls.Add(this.btnSensorDefaults);
            this.groupBox1.Location = new System.Drawing.Point(11, 116);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(310, 101);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Paper Sensor Control";
            // 
            // numBottomTrail
            // 
            this.numBottomTrail.Location = new System.Drawing.Point(128, 63);
            this.numBottomTrail.Margin = new System.Windows.Forms.Padding(2);
            this.numBottomTrail.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numBottomTrail.Name = "numBottomTrail";
            this.numBottomTrail.Size = new System.Drawing.Size(46, 20);
            this.numBottomTrail.TabIndex = 10;
            this.numBottomTrail.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(132, 18);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Trailing";
            // 
            // numTopTrail
            // 
            this.numTopTrail.Location = new System.Drawing.Point(128, 42);
            this.numTopTrail.Margin = new System.Windows.Forms.Padding(2);
            this.numTopTrail.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numTopTrail.Name = "numTopTrail";
            this.numTopTrail.Size = new System.Drawing.Size(46, 20);
            this.numTopTrail.TabIndex = 8;
            this.numTopTrail.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(64, 18);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(45, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Leading";
            // 
            // numBottomLead
            // 
            this.numBottomLead.Location = new System.Drawing.Point(64, 65);
            this.numBottomLead.Margin = new System.Windows.Forms.Padding(2);
            this.numBottomLead.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numBottomLead.Name = "numBottomLead";
            this.numBottomLead.Size = new System.Drawing.Size(46, 20);
            this.numBottomLead.TabIndex = 6;
            this.numBottomLead.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // numTopLead
            // 
            this.numTopLead.Location = new System.Drawing.Point(64, 42);
            this.numTopLead.Margin = new System.Windows.Forms.Padding(2);
            this.numTopLead.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numTopLead.Name = "numTopLead";
            this.numTopLead.Size = new System.Drawing.Size(46, 20);
            this.numTopLead.TabIndex = 5;
            this.numTopLead.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 65);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(40, 13);
            this.label7.TabIndex = 3;
            this.label7.Text = "Bottom";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 42);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(26, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Top";
            // 
            // btnSensorSetVal
            // 
            this.btnSensorSetVal.Location = new System.Drawing.Point(214, 59);
            this.btnSensorSetVal.Margin = new System.Windows.Forms.Padding(2);
            this.btnSensorSetVal.Name = "btnSensorSetVal";
            this.btnSensorSetVal.Size = new System.Drawing.Size(80, 20);
            this.btnSensorSetVal.TabIndex = 1;
            this.btnSensorSetVal.Text = "Write Values";
            this.btnSensorSetVal.UseVisualStyleBackColor = true;
            this.btnSensorSetVal.Click += new System.EventHandler(this.btnSetSensorTiming);
            // 
            // btnSensorDefaults
            // 
            this.btnSensorDefaults.Location = new System.Drawing.Point(214, 34);
            this.btnSensorDefaults.Margin = new System.Windows.Forms.Padding(2);
            this.btnSensorDefaults.Name = "btnSensorDefaults";
            this.btnSensorDefaults.Size = new System.Drawing.Size(80, 20);
            this.btnSensorDefaults.TabIndex = 0;
            this.btnSensorDefaults.Text = "Set Defaults";
            this.btnSensorDefaults.UseVisualStyleBackColor = true;
            this.btnSensorDefaults.Click += new System.EventHandler(this.btnSetSensorTimingDefault);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(171, 364);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(23, 251);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(282, 88);
            this.lblVersion.TabIndex = 6;
            this.lblVersion.Text = "No Data";
            // 
            // groupBox2
            // 
            this.groupBox2.Location = new System.Drawing.Point(13, 223);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(308, 129);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "CCIQ Hardware Status";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(90, 364);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 8;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // AuroraCCIQProgramming
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(337, 396);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.grpLighting);
            this.Controls.Add(this.groupBox2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AuroraCCIQProgramming";
            this.Text = "CCIQ Parameters";
            this.Load += new System.EventHandler(this.AuroraProgramCCIQ_Load);
            this.grpLighting.ResumeLayout(false);
            this.grpLighting.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ud_BotIR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ud_TopIR)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ud_BotWhite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ud_TopWhite)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomTrail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopTrail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBottomLead)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numTopLead)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private int backup_numTopLead = -1;
        private int backup_numTopTrail = -1;
        private int backup_numBottomLead = -1;
        private int backup_numBottomTrail = -1;
    }
}
