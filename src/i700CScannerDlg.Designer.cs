namespace FentaRen
{
    partial class i700CScannerDlg
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboOMRMode = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboImgMode = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboResMode = new System.Windows.Forms.ComboBox();
            this.cmdSetMode = new System.Windows.Forms.Button();
            this.cmdHWCal = new System.Windows.Forms.Button();
            this.checkCalScan = new System.Windows.Forms.CheckBox();
            this.chkDownloadCal = new System.Windows.Forms.CheckBox();
            this.txtLastMode = new System.Windows.Forms.Label();
            this.checkStaticScan = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNumLines = new System.Windows.Forms.TextBox();
            this.chkReceiveImage = new System.Windows.Forms.CheckBox();
            this.chkDetailedOutput = new System.Windows.Forms.CheckBox();
            this.SaveScansCheck = new System.Windows.Forms.CheckBox();
            this.chkAudible = new System.Windows.Forms.CheckBox();
            this.chkSessionSave = new System.Windows.Forms.CheckBox();
            this.chkSimulateFromDisk = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cmdReady = new System.Windows.Forms.Button();
            this.cmdNReady = new System.Windows.Forms.Button();
            this.cmdFeed = new System.Windows.Forms.Button();
            this.cmdFeedPrepick = new System.Windows.Forms.Button();
            this.cmdFlush = new System.Windows.Forms.Button();
            this.chkPrePick = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.numPickDelay = new System.Windows.Forms.NumericUpDown();
            this.ResetThicknessGate = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.chkDiagnosticMode = new System.Windows.Forms.CheckBox();
            this.btnGetInfo = new System.Windows.Forms.Button();
            this.cmdHeadDiags = new System.Windows.Forms.Button();
            this.cmdHeadAlignment = new System.Windows.Forms.Button();
            this.btnUpdateFW = new System.Windows.Forms.Button();
            this.btnPatternGenOn = new System.Windows.Forms.Button();
            this.btnPatternGenOff = new System.Windows.Forms.Button();
            this.btnCleaningMode = new System.Windows.Forms.Button();
            this.btnEndCleaningMode = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.Motor1 = new System.Windows.Forms.Button();
            this.Motor2 = new System.Windows.Forms.Button();
            this.Motor3 = new System.Windows.Forms.Button();
            this.Motor4 = new System.Windows.Forms.Button();
            this.Motor5 = new System.Windows.Forms.Button();
            this.Motor6 = new System.Windows.Forms.Button();
            this.Motor7 = new System.Windows.Forms.Button();
            this.Motor8 = new System.Windows.Forms.Button();
            this.Motor9 = new System.Windows.Forms.Button();
            this.Motor10 = new System.Windows.Forms.Button();
            this.Motor11 = new System.Windows.Forms.Button();
            this.Motor12 = new System.Windows.Forms.Button();
            this.Motor13 = new System.Windows.Forms.Button();
            this.Motor14 = new System.Windows.Forms.Button();
            this.btnBenchTest = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txtUSBStatus = new System.Windows.Forms.Label();
            this.txtCalInfo = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txtCMDStatus = new System.Windows.Forms.Label();
            this.txtCMDStatusDecoded = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.txtBedStatus = new System.Windows.Forms.Label();
            this.txtBedStatusDecoded = new System.Windows.Forms.Label();
            this.lblThickness = new System.Windows.Forms.Label();
            this.txtThickness = new System.Windows.Forms.Label();
            this.btnInitiate = new System.Windows.Forms.Button();
            this.btnClearLists = new System.Windows.Forms.Button();
            this.btnCllipboard = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblSpeed = new System.Windows.Forms.Label();
            this.lblBufferUSB = new System.Windows.Forms.Label();
            this.lboxStatus = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lboxSent = new System.Windows.Forms.ListBox();
            this.lboxThreads = new System.Windows.Forms.ListBox();
            this.tmrUIUpdater = new System.Windows.Forms.Timer(this.components);
            this.ButtonTips = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPickDelay)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.comboOMRMode);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.comboImgMode);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.comboResMode);
            this.groupBox1.Controls.Add(this.cmdSetMode);
            this.groupBox1.Controls.Add(this.cmdHWCal);
            this.groupBox1.Controls.Add(this.checkCalScan);
            this.groupBox1.Controls.Add(this.chkDownloadCal);
            this.groupBox1.Controls.Add(this.txtLastMode);
            this.groupBox1.Controls.Add(this.checkStaticScan);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtNumLines);
            this.groupBox1.Controls.Add(this.chkReceiveImage);
            this.groupBox1.Controls.Add(this.chkDetailedOutput);
            this.groupBox1.Controls.Add(this.SaveScansCheck);
            this.groupBox1.Controls.Add(this.chkAudible);
            this.groupBox1.Controls.Add(this.chkSessionSave);
            this.groupBox1.Controls.Add(this.chkSimulateFromDisk);
            this.groupBox1.TabStop = false;
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(390, 330);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.Text = "Scan Settings";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "OMR Mode";
            // 
            // comboOMRMode
            // 
            this.comboOMRMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboOMRMode.FormattingEnabled = true;
            this.comboOMRMode.Items.AddRange(new object[] {
            "IR",
            "Red"});
            this.comboOMRMode.Location = new System.Drawing.Point(100, 24);
            this.comboOMRMode.Name = "comboOMRMode";
            this.comboOMRMode.Size = new System.Drawing.Size(140, 21);
            this.comboOMRMode.TabIndex = 1;
            this.comboOMRMode.SelectedIndexChanged += new System.EventHandler(this.OMRModeChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 56);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(60, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Image Mode";
            // 
            // comboImgMode
            // 
            this.comboImgMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboImgMode.FormattingEnabled = true;
            this.comboImgMode.Items.AddRange(new object[] {
            "None",
            "IR",
            "Red",
            "Green",
            "Blue",
            "Grayscale",
            "RGB"});
            this.comboImgMode.Location = new System.Drawing.Point(100, 53);
            this.comboImgMode.Name = "comboImgMode";
            this.comboImgMode.Size = new System.Drawing.Size(140, 21);
            this.comboImgMode.TabIndex = 3;
            this.comboImgMode.SelectedIndexChanged += new System.EventHandler(this.ImageModeChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 85);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(60, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Resolution";
            // 
            // comboResMode
            // 
            this.comboResMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboResMode.FormattingEnabled = true;
            this.comboResMode.Items.AddRange(new object[] {
            "200DPI",
            "240DPI",
            "300DPI",
            "600DPI"});
            this.comboResMode.Location = new System.Drawing.Point(100, 82);
            this.comboResMode.Name = "comboResMode";
            this.comboResMode.Size = new System.Drawing.Size(140, 21);
            this.comboResMode.TabIndex = 5;
            this.comboResMode.SelectedIndexChanged += new System.EventHandler(this.ResolutionChanged);
            // 
            // cmdSetMode
            // 
            this.cmdSetMode.UseVisualStyleBackColor = true;
            this.cmdSetMode.Location = new System.Drawing.Point(260, 22);
            this.cmdSetMode.Name = "cmdSetMode";
            this.cmdSetMode.Size = new System.Drawing.Size(115, 28);
            this.cmdSetMode.TabIndex = 6;
            this.cmdSetMode.Text = "Set Mode";
            this.cmdSetMode.Click += new System.EventHandler(this.cmdSetMode_Click);
            // 
            // cmdHWCal
            // 
            this.cmdHWCal.UseVisualStyleBackColor = true;
            this.cmdHWCal.Location = new System.Drawing.Point(260, 56);
            this.cmdHWCal.Name = "cmdHWCal";
            this.cmdHWCal.Size = new System.Drawing.Size(115, 28);
            this.cmdHWCal.TabIndex = 7;
            this.cmdHWCal.Text = "Calibrate";
            this.cmdHWCal.Click += new System.EventHandler(this.cmdHWCal_Click);
            // 
            // checkCalScan
            // 
            this.checkCalScan.AutoSize = true;
            this.checkCalScan.UseVisualStyleBackColor = true;
            this.checkCalScan.Location = new System.Drawing.Point(12, 112);
            this.checkCalScan.Name = "checkCalScan";
            this.checkCalScan.Size = new System.Drawing.Size(192, 17);
            this.checkCalScan.TabIndex = 8;
            this.checkCalScan.Text = "Raw scan (16-bit uncalibrated)";
            this.checkCalScan.CheckedChanged += new System.EventHandler(this.chkUncalibratedChanged);
            // 
            // chkDownloadCal
            // 
            this.chkDownloadCal.AutoSize = true;
            this.chkDownloadCal.UseVisualStyleBackColor = true;
            this.chkDownloadCal.Location = new System.Drawing.Point(12, 136);
            this.chkDownloadCal.Name = "chkDownloadCal";
            this.chkDownloadCal.Size = new System.Drawing.Size(197, 17);
            this.chkDownloadCal.TabIndex = 9;
            this.chkDownloadCal.Text = "Download per-column calibration";
            // 
            // txtLastMode
            // 
            this.txtLastMode.Location = new System.Drawing.Point(12, 162);
            this.txtLastMode.Name = "txtLastMode";
            this.txtLastMode.Size = new System.Drawing.Size(365, 20);
            this.txtLastMode.TabIndex = 10;
            this.txtLastMode.Text = "Selected Scanner Mode:";
            // 
            // checkStaticScan
            // 
            this.checkStaticScan.AutoSize = true;
            this.checkStaticScan.UseVisualStyleBackColor = true;
            this.checkStaticScan.Location = new System.Drawing.Point(12, 190);
            this.checkStaticScan.Name = "checkStaticScan";
            this.checkStaticScan.Size = new System.Drawing.Size(85, 17);
            this.checkStaticScan.TabIndex = 11;
            this.checkStaticScan.Text = "Static scan";
            this.checkStaticScan.CheckedChanged += new System.EventHandler(this.checkStaticScan_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(120, 191);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Lines";
            // 
            // txtNumLines
            // 
            this.txtNumLines.Location = new System.Drawing.Point(160, 188);
            this.txtNumLines.Name = "txtNumLines";
            this.txtNumLines.Size = new System.Drawing.Size(80, 20);
            this.txtNumLines.TabIndex = 13;
            this.txtNumLines.Text = "1000";
            // 
            // chkReceiveImage
            // 
            this.chkReceiveImage.AutoSize = true;
            this.chkReceiveImage.UseVisualStyleBackColor = true;
            this.chkReceiveImage.Location = new System.Drawing.Point(12, 216);
            this.chkReceiveImage.Name = "chkReceiveImage";
            this.chkReceiveImage.Size = new System.Drawing.Size(96, 17);
            this.chkReceiveImage.TabIndex = 14;
            this.chkReceiveImage.Text = "Receive image";
            // 
            // chkDetailedOutput
            // 
            this.chkDetailedOutput.AutoSize = true;
            this.chkDetailedOutput.UseVisualStyleBackColor = true;
            this.chkDetailedOutput.Location = new System.Drawing.Point(200, 216);
            this.chkDetailedOutput.Name = "chkDetailedOutput";
            this.chkDetailedOutput.Size = new System.Drawing.Size(108, 17);
            this.chkDetailedOutput.TabIndex = 15;
            this.chkDetailedOutput.Text = "Detailed output";
            this.chkDetailedOutput.CheckedChanged += new System.EventHandler(this.chkDetailedOutput_CheckedChanged);
            // 
            // SaveScansCheck
            // 
            this.SaveScansCheck.AutoSize = true;
            this.SaveScansCheck.UseVisualStyleBackColor = true;
            this.SaveScansCheck.Location = new System.Drawing.Point(12, 240);
            this.SaveScansCheck.Name = "SaveScansCheck";
            this.SaveScansCheck.Size = new System.Drawing.Size(113, 17);
            this.SaveScansCheck.TabIndex = 16;
            this.SaveScansCheck.Text = "Save scans (RAW)";
            this.SaveScansCheck.CheckedChanged += new System.EventHandler(this.SaveScansCheck_CheckedChanged);
            // 
            // chkAudible
            // 
            this.chkAudible.AutoSize = true;
            this.chkAudible.UseVisualStyleBackColor = true;
            this.chkAudible.Location = new System.Drawing.Point(200, 240);
            this.chkAudible.Name = "chkAudible";
            this.chkAudible.Size = new System.Drawing.Size(96, 17);
            this.chkAudible.TabIndex = 17;
            this.chkAudible.Text = "Audible alarm";
            // 
            // chkSessionSave
            // 
            this.chkSessionSave.AutoSize = true;
            this.chkSessionSave.UseVisualStyleBackColor = true;
            this.chkSessionSave.Location = new System.Drawing.Point(12, 264);
            this.chkSessionSave.Name = "chkSessionSave";
            this.chkSessionSave.Size = new System.Drawing.Size(113, 17);
            this.chkSessionSave.TabIndex = 18;
            this.chkSessionSave.Text = "Save USB session";
            // 
            // chkSimulateFromDisk
            // 
            this.chkSimulateFromDisk.AutoSize = true;
            this.chkSimulateFromDisk.UseVisualStyleBackColor = true;
            this.chkSimulateFromDisk.Location = new System.Drawing.Point(12, 288);
            this.chkSimulateFromDisk.Name = "chkSimulateFromDisk";
            this.chkSimulateFromDisk.Size = new System.Drawing.Size(124, 17);
            this.chkSimulateFromDisk.TabIndex = 19;
            this.chkSimulateFromDisk.Text = "Simulate from disk";
            this.chkSimulateFromDisk.CheckedChanged += new System.EventHandler(this.chkSimulateFromDisk_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cmdReady);
            this.groupBox2.Controls.Add(this.cmdNReady);
            this.groupBox2.Controls.Add(this.cmdFeed);
            this.groupBox2.Controls.Add(this.cmdFeedPrepick);
            this.groupBox2.Controls.Add(this.cmdFlush);
            this.groupBox2.Controls.Add(this.chkPrePick);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.numPickDelay);
            this.groupBox2.Controls.Add(this.ResetThicknessGate);
            this.groupBox2.TabStop = false;
            this.groupBox2.Location = new System.Drawing.Point(414, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(170, 330);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.Text = "Paper Path";
            // 
            // cmdReady
            // 
            this.cmdReady.UseVisualStyleBackColor = true;
            this.cmdReady.Location = new System.Drawing.Point(12, 22);
            this.cmdReady.Name = "cmdReady";
            this.cmdReady.Size = new System.Drawing.Size(145, 28);
            this.cmdReady.TabIndex = 0;
            this.cmdReady.Text = "Ready";
            this.cmdReady.Click += new System.EventHandler(this.cmdReady_Click);
            // 
            // cmdNReady
            // 
            this.cmdNReady.UseVisualStyleBackColor = true;
            this.cmdNReady.Location = new System.Drawing.Point(12, 56);
            this.cmdNReady.Name = "cmdNReady";
            this.cmdNReady.Size = new System.Drawing.Size(145, 28);
            this.cmdNReady.TabIndex = 1;
            this.cmdNReady.Text = "Not Ready";
            this.cmdNReady.Click += new System.EventHandler(this.cmdNReady_Click);
            // 
            // cmdFeed
            // 
            this.cmdFeed.UseVisualStyleBackColor = true;
            this.cmdFeed.Location = new System.Drawing.Point(12, 90);
            this.cmdFeed.Name = "cmdFeed";
            this.cmdFeed.Size = new System.Drawing.Size(145, 28);
            this.cmdFeed.TabIndex = 2;
            this.cmdFeed.Text = "Feed";
            this.cmdFeed.Click += new System.EventHandler(this.cmdFeed_Click);
            // 
            // cmdFeedPrepick
            // 
            this.cmdFeedPrepick.UseVisualStyleBackColor = true;
            this.cmdFeedPrepick.Location = new System.Drawing.Point(12, 124);
            this.cmdFeedPrepick.Name = "cmdFeedPrepick";
            this.cmdFeedPrepick.Size = new System.Drawing.Size(145, 28);
            this.cmdFeedPrepick.TabIndex = 3;
            this.cmdFeedPrepick.Text = "Feed (Prepick)";
            this.cmdFeedPrepick.Click += new System.EventHandler(this.cmdFeedPrepick_Click);
            // 
            // cmdFlush
            // 
            this.cmdFlush.UseVisualStyleBackColor = true;
            this.cmdFlush.Location = new System.Drawing.Point(12, 158);
            this.cmdFlush.Name = "cmdFlush";
            this.cmdFlush.Size = new System.Drawing.Size(145, 28);
            this.cmdFlush.TabIndex = 4;
            this.cmdFlush.Text = "Flush";
            this.cmdFlush.Click += new System.EventHandler(this.cmdFlush_Click);
            // 
            // chkPrePick
            // 
            this.chkPrePick.AutoSize = true;
            this.chkPrePick.UseVisualStyleBackColor = true;
            this.chkPrePick.Location = new System.Drawing.Point(12, 196);
            this.chkPrePick.Name = "chkPrePick";
            this.chkPrePick.Size = new System.Drawing.Size(68, 17);
            this.chkPrePick.TabIndex = 5;
            this.chkPrePick.Text = "Pre-pick";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 224);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(88, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Pick Delay (ms)";
            // 
            // numPickDelay
            // 
            this.numPickDelay.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numPickDelay.Location = new System.Drawing.Point(12, 242);
            this.numPickDelay.Name = "numPickDelay";
            this.numPickDelay.Size = new System.Drawing.Size(145, 20);
            this.numPickDelay.TabIndex = 7;
            // 
            // ResetThicknessGate
            // 
            this.ResetThicknessGate.UseVisualStyleBackColor = true;
            this.ResetThicknessGate.Location = new System.Drawing.Point(12, 280);
            this.ResetThicknessGate.Name = "ResetThicknessGate";
            this.ResetThicknessGate.Size = new System.Drawing.Size(145, 28);
            this.ResetThicknessGate.TabIndex = 8;
            this.ResetThicknessGate.Text = "Reset Thickness Gate";
            this.ResetThicknessGate.Click += new System.EventHandler(this.ResetThicknessGate_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.chkDiagnosticMode);
            this.groupBox4.Controls.Add(this.btnGetInfo);
            this.groupBox4.Controls.Add(this.cmdHeadDiags);
            this.groupBox4.Controls.Add(this.cmdHeadAlignment);
            this.groupBox4.Controls.Add(this.btnUpdateFW);
            this.groupBox4.Controls.Add(this.btnPatternGenOn);
            this.groupBox4.Controls.Add(this.btnPatternGenOff);
            this.groupBox4.Controls.Add(this.btnCleaningMode);
            this.groupBox4.Controls.Add(this.btnEndCleaningMode);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.Motor1);
            this.groupBox4.Controls.Add(this.Motor2);
            this.groupBox4.Controls.Add(this.Motor3);
            this.groupBox4.Controls.Add(this.Motor4);
            this.groupBox4.Controls.Add(this.Motor5);
            this.groupBox4.Controls.Add(this.Motor6);
            this.groupBox4.Controls.Add(this.Motor7);
            this.groupBox4.Controls.Add(this.Motor8);
            this.groupBox4.Controls.Add(this.Motor9);
            this.groupBox4.Controls.Add(this.Motor10);
            this.groupBox4.Controls.Add(this.Motor11);
            this.groupBox4.Controls.Add(this.Motor12);
            this.groupBox4.Controls.Add(this.Motor13);
            this.groupBox4.Controls.Add(this.Motor14);
            this.groupBox4.Controls.Add(this.btnBenchTest);
            this.groupBox4.TabStop = false;
            this.groupBox4.Location = new System.Drawing.Point(596, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(330, 330);
            this.groupBox4.TabIndex = 2;
            this.groupBox4.Text = "Diagnostics";
            // 
            // chkDiagnosticMode
            // 
            this.chkDiagnosticMode.AutoSize = true;
            this.chkDiagnosticMode.UseVisualStyleBackColor = true;
            this.chkDiagnosticMode.Location = new System.Drawing.Point(12, 24);
            this.chkDiagnosticMode.Name = "chkDiagnosticMode";
            this.chkDiagnosticMode.Size = new System.Drawing.Size(108, 17);
            this.chkDiagnosticMode.TabIndex = 0;
            this.chkDiagnosticMode.Text = "Diagnostic Mode";
            this.chkDiagnosticMode.CheckedChanged += new System.EventHandler(this.chkDiagnosticMode_CheckedChanged);
            // 
            // btnGetInfo
            // 
            this.btnGetInfo.UseVisualStyleBackColor = true;
            this.btnGetInfo.Location = new System.Drawing.Point(12, 50);
            this.btnGetInfo.Name = "btnGetInfo";
            this.btnGetInfo.Size = new System.Drawing.Size(150, 28);
            this.btnGetInfo.TabIndex = 1;
            this.btnGetInfo.Text = "Get Info";
            this.btnGetInfo.Click += new System.EventHandler(this.btnGetInfo_Click);
            // 
            // cmdHeadDiags
            // 
            this.cmdHeadDiags.UseVisualStyleBackColor = true;
            this.cmdHeadDiags.Location = new System.Drawing.Point(168, 50);
            this.cmdHeadDiags.Name = "cmdHeadDiags";
            this.cmdHeadDiags.Size = new System.Drawing.Size(150, 28);
            this.cmdHeadDiags.TabIndex = 2;
            this.cmdHeadDiags.Text = "Head Diagnostics";
            this.cmdHeadDiags.Click += new System.EventHandler(this.cmdHeadDiags_Click);
            // 
            // cmdHeadAlignment
            // 
            this.cmdHeadAlignment.UseVisualStyleBackColor = true;
            this.cmdHeadAlignment.Location = new System.Drawing.Point(12, 84);
            this.cmdHeadAlignment.Name = "cmdHeadAlignment";
            this.cmdHeadAlignment.Size = new System.Drawing.Size(150, 28);
            this.cmdHeadAlignment.TabIndex = 3;
            this.cmdHeadAlignment.Text = "Head Alignment";
            this.cmdHeadAlignment.Click += new System.EventHandler(this.cmdHeadAlignment_Click);
            // 
            // btnUpdateFW
            // 
            this.btnUpdateFW.UseVisualStyleBackColor = true;
            this.btnUpdateFW.Location = new System.Drawing.Point(168, 84);
            this.btnUpdateFW.Name = "btnUpdateFW";
            this.btnUpdateFW.Size = new System.Drawing.Size(150, 28);
            this.btnUpdateFW.TabIndex = 4;
            this.btnUpdateFW.Text = "Update Firmware";
            this.btnUpdateFW.Click += new System.EventHandler(this.btnUpdateFW_Click);
            // 
            // btnPatternGenOn
            // 
            this.btnPatternGenOn.UseVisualStyleBackColor = true;
            this.btnPatternGenOn.Location = new System.Drawing.Point(12, 118);
            this.btnPatternGenOn.Name = "btnPatternGenOn";
            this.btnPatternGenOn.Size = new System.Drawing.Size(150, 28);
            this.btnPatternGenOn.TabIndex = 5;
            this.btnPatternGenOn.Text = "Pattern Gen On";
            this.btnPatternGenOn.Click += new System.EventHandler(this.btnPatternGenOn_Click);
            // 
            // btnPatternGenOff
            // 
            this.btnPatternGenOff.UseVisualStyleBackColor = true;
            this.btnPatternGenOff.Location = new System.Drawing.Point(168, 118);
            this.btnPatternGenOff.Name = "btnPatternGenOff";
            this.btnPatternGenOff.Size = new System.Drawing.Size(150, 28);
            this.btnPatternGenOff.TabIndex = 6;
            this.btnPatternGenOff.Text = "Pattern Gen Off";
            this.btnPatternGenOff.Click += new System.EventHandler(this.btnPatternGenOff_Click);
            // 
            // btnCleaningMode
            // 
            this.btnCleaningMode.UseVisualStyleBackColor = true;
            this.btnCleaningMode.Location = new System.Drawing.Point(12, 152);
            this.btnCleaningMode.Name = "btnCleaningMode";
            this.btnCleaningMode.Size = new System.Drawing.Size(150, 28);
            this.btnCleaningMode.TabIndex = 7;
            this.btnCleaningMode.Text = "Cleaning Mode";
            this.btnCleaningMode.Click += new System.EventHandler(this.btnClean_Click);
            // 
            // btnEndCleaningMode
            // 
            this.btnEndCleaningMode.UseVisualStyleBackColor = true;
            this.btnEndCleaningMode.Location = new System.Drawing.Point(168, 152);
            this.btnEndCleaningMode.Name = "btnEndCleaningMode";
            this.btnEndCleaningMode.Size = new System.Drawing.Size(150, 28);
            this.btnEndCleaningMode.TabIndex = 8;
            this.btnEndCleaningMode.Text = "End Cleaning Mode";
            this.btnEndCleaningMode.Click += new System.EventHandler(this.btnCleanStop_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 190);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(37, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "Motors";
            // 
            // Motor1
            // 
            this.Motor1.UseVisualStyleBackColor = true;
            this.Motor1.Location = new System.Drawing.Point(12, 208);
            this.Motor1.Name = "Motor1";
            this.Motor1.Size = new System.Drawing.Size(40, 28);
            this.Motor1.TabIndex = 10;
            this.Motor1.Text = "M1";
            this.Motor1.Click += new System.EventHandler(this.Motor1_Click);
            // 
            // Motor2
            // 
            this.Motor2.UseVisualStyleBackColor = true;
            this.Motor2.Location = new System.Drawing.Point(56, 208);
            this.Motor2.Name = "Motor2";
            this.Motor2.Size = new System.Drawing.Size(40, 28);
            this.Motor2.TabIndex = 11;
            this.Motor2.Text = "M2";
            this.Motor2.Click += new System.EventHandler(this.Motor2_Click);
            // 
            // Motor3
            // 
            this.Motor3.UseVisualStyleBackColor = true;
            this.Motor3.Location = new System.Drawing.Point(100, 208);
            this.Motor3.Name = "Motor3";
            this.Motor3.Size = new System.Drawing.Size(40, 28);
            this.Motor3.TabIndex = 12;
            this.Motor3.Text = "M3";
            this.Motor3.Click += new System.EventHandler(this.Motor3_Click);
            // 
            // Motor4
            // 
            this.Motor4.UseVisualStyleBackColor = true;
            this.Motor4.Location = new System.Drawing.Point(144, 208);
            this.Motor4.Name = "Motor4";
            this.Motor4.Size = new System.Drawing.Size(40, 28);
            this.Motor4.TabIndex = 13;
            this.Motor4.Text = "M4";
            this.Motor4.Click += new System.EventHandler(this.Motor4_Click);
            // 
            // Motor5
            // 
            this.Motor5.UseVisualStyleBackColor = true;
            this.Motor5.Location = new System.Drawing.Point(188, 208);
            this.Motor5.Name = "Motor5";
            this.Motor5.Size = new System.Drawing.Size(40, 28);
            this.Motor5.TabIndex = 14;
            this.Motor5.Text = "M5";
            this.Motor5.Click += new System.EventHandler(this.Motor5_Click);
            // 
            // Motor6
            // 
            this.Motor6.UseVisualStyleBackColor = true;
            this.Motor6.Location = new System.Drawing.Point(232, 208);
            this.Motor6.Name = "Motor6";
            this.Motor6.Size = new System.Drawing.Size(40, 28);
            this.Motor6.TabIndex = 15;
            this.Motor6.Text = "M6";
            this.Motor6.Click += new System.EventHandler(this.Motor6_Click);
            // 
            // Motor7
            // 
            this.Motor7.UseVisualStyleBackColor = true;
            this.Motor7.Location = new System.Drawing.Point(276, 208);
            this.Motor7.Name = "Motor7";
            this.Motor7.Size = new System.Drawing.Size(40, 28);
            this.Motor7.TabIndex = 16;
            this.Motor7.Text = "M7";
            this.Motor7.Click += new System.EventHandler(this.Motor7_Click);
            // 
            // Motor8
            // 
            this.Motor8.UseVisualStyleBackColor = true;
            this.Motor8.Location = new System.Drawing.Point(12, 242);
            this.Motor8.Name = "Motor8";
            this.Motor8.Size = new System.Drawing.Size(40, 28);
            this.Motor8.TabIndex = 17;
            this.Motor8.Text = "M8";
            this.Motor8.Click += new System.EventHandler(this.Motor8_Click);
            // 
            // Motor9
            // 
            this.Motor9.UseVisualStyleBackColor = true;
            this.Motor9.Location = new System.Drawing.Point(56, 242);
            this.Motor9.Name = "Motor9";
            this.Motor9.Size = new System.Drawing.Size(40, 28);
            this.Motor9.TabIndex = 18;
            this.Motor9.Text = "M9";
            this.Motor9.Click += new System.EventHandler(this.Motor9_Click);
            // 
            // Motor10
            // 
            this.Motor10.UseVisualStyleBackColor = true;
            this.Motor10.Location = new System.Drawing.Point(100, 242);
            this.Motor10.Name = "Motor10";
            this.Motor10.Size = new System.Drawing.Size(40, 28);
            this.Motor10.TabIndex = 19;
            this.Motor10.Text = "M10";
            this.Motor10.Click += new System.EventHandler(this.Motor10_Click);
            // 
            // Motor11
            // 
            this.Motor11.UseVisualStyleBackColor = true;
            this.Motor11.Location = new System.Drawing.Point(144, 242);
            this.Motor11.Name = "Motor11";
            this.Motor11.Size = new System.Drawing.Size(40, 28);
            this.Motor11.TabIndex = 20;
            this.Motor11.Text = "M11";
            this.Motor11.Click += new System.EventHandler(this.Motor11_Click);
            // 
            // Motor12
            // 
            this.Motor12.UseVisualStyleBackColor = true;
            this.Motor12.Location = new System.Drawing.Point(188, 242);
            this.Motor12.Name = "Motor12";
            this.Motor12.Size = new System.Drawing.Size(40, 28);
            this.Motor12.TabIndex = 21;
            this.Motor12.Text = "M12";
            this.Motor12.Click += new System.EventHandler(this.Motor12_Click);
            // 
            // Motor13
            // 
            this.Motor13.UseVisualStyleBackColor = true;
            this.Motor13.Location = new System.Drawing.Point(232, 242);
            this.Motor13.Name = "Motor13";
            this.Motor13.Size = new System.Drawing.Size(40, 28);
            this.Motor13.TabIndex = 22;
            this.Motor13.Text = "M13";
            this.Motor13.Click += new System.EventHandler(this.Motor13_Click);
            // 
            // Motor14
            // 
            this.Motor14.UseVisualStyleBackColor = true;
            this.Motor14.Location = new System.Drawing.Point(276, 242);
            this.Motor14.Name = "Motor14";
            this.Motor14.Size = new System.Drawing.Size(40, 28);
            this.Motor14.TabIndex = 23;
            this.Motor14.Text = "M14";
            this.Motor14.Click += new System.EventHandler(this.Motor14_Click);
            // 
            // btnBenchTest
            // 
            this.btnBenchTest.UseVisualStyleBackColor = true;
            this.btnBenchTest.Location = new System.Drawing.Point(12, 282);
            this.btnBenchTest.Name = "btnBenchTest";
            this.btnBenchTest.Size = new System.Drawing.Size(150, 28);
            this.btnBenchTest.TabIndex = 24;
            this.btnBenchTest.Text = "Bench Test";
            this.btnBenchTest.Click += new System.EventHandler(this.btnBenchTest_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.txtUSBStatus);
            this.groupBox3.Controls.Add(this.txtCalInfo);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.txtCMDStatus);
            this.groupBox3.Controls.Add(this.txtCMDStatusDecoded);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.txtBedStatus);
            this.groupBox3.Controls.Add(this.txtBedStatusDecoded);
            this.groupBox3.Controls.Add(this.lblThickness);
            this.groupBox3.Controls.Add(this.txtThickness);
            this.groupBox3.TabStop = false;
            this.groupBox3.Location = new System.Drawing.Point(938, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(250, 330);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.Text = "Status";
            // 
            // txtUSBStatus
            // 
            this.txtUSBStatus.Location = new System.Drawing.Point(12, 22);
            this.txtUSBStatus.Name = "txtUSBStatus";
            this.txtUSBStatus.Size = new System.Drawing.Size(226, 44);
            this.txtUSBStatus.TabIndex = 0;
            this.txtUSBStatus.Text = "No Renvivik 700 series scanner found.";
            // 
            // txtCalInfo
            // 
            this.txtCalInfo.Location = new System.Drawing.Point(12, 70);
            this.txtCalInfo.Name = "txtCalInfo";
            this.txtCalInfo.Size = new System.Drawing.Size(226, 20);
            this.txtCalInfo.TabIndex = 1;
            this.txtCalInfo.Text = "";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 98);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(82, 13);
            this.label8.TabIndex = 2;
            this.label8.Text = "Command Status";
            // 
            // txtCMDStatus
            // 
            this.txtCMDStatus.Location = new System.Drawing.Point(110, 98);
            this.txtCMDStatus.Name = "txtCMDStatus";
            this.txtCMDStatus.Size = new System.Drawing.Size(128, 13);
            this.txtCMDStatus.TabIndex = 3;
            this.txtCMDStatus.Text = "";
            // 
            // txtCMDStatusDecoded
            // 
            this.txtCMDStatusDecoded.Location = new System.Drawing.Point(12, 116);
            this.txtCMDStatusDecoded.Name = "txtCMDStatusDecoded";
            this.txtCMDStatusDecoded.Size = new System.Drawing.Size(226, 60);
            this.txtCMDStatusDecoded.TabIndex = 4;
            this.txtCMDStatusDecoded.Text = "";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(12, 184);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(60, 13);
            this.label10.TabIndex = 5;
            this.label10.Text = "Bed Status";
            // 
            // txtBedStatus
            // 
            this.txtBedStatus.Location = new System.Drawing.Point(110, 184);
            this.txtBedStatus.Name = "txtBedStatus";
            this.txtBedStatus.Size = new System.Drawing.Size(128, 13);
            this.txtBedStatus.TabIndex = 6;
            this.txtBedStatus.Text = "";
            // 
            // txtBedStatusDecoded
            // 
            this.txtBedStatusDecoded.Location = new System.Drawing.Point(12, 202);
            this.txtBedStatusDecoded.Name = "txtBedStatusDecoded";
            this.txtBedStatusDecoded.Size = new System.Drawing.Size(226, 60);
            this.txtBedStatusDecoded.TabIndex = 7;
            this.txtBedStatusDecoded.Text = "";
            // 
            // lblThickness
            // 
            this.lblThickness.AutoSize = true;
            this.lblThickness.Location = new System.Drawing.Point(12, 274);
            this.lblThickness.Name = "lblThickness";
            this.lblThickness.Size = new System.Drawing.Size(54, 13);
            this.lblThickness.TabIndex = 8;
            this.lblThickness.Text = "Thickness";
            // 
            // txtThickness
            // 
            this.txtThickness.Location = new System.Drawing.Point(110, 274);
            this.txtThickness.Name = "txtThickness";
            this.txtThickness.Size = new System.Drawing.Size(128, 13);
            this.txtThickness.TabIndex = 9;
            this.txtThickness.Text = "";
            // 
            // btnInitiate
            // 
            this.btnInitiate.UseVisualStyleBackColor = true;
            this.btnInitiate.Location = new System.Drawing.Point(12, 352);
            this.btnInitiate.Name = "btnInitiate";
            this.btnInitiate.Size = new System.Drawing.Size(110, 30);
            this.btnInitiate.TabIndex = 4;
            this.btnInitiate.Text = "Scan";
            this.btnInitiate.Click += new System.EventHandler(this.btnInitiate_Click);
            // 
            // btnClearLists
            // 
            this.btnClearLists.UseVisualStyleBackColor = true;
            this.btnClearLists.Location = new System.Drawing.Point(134, 352);
            this.btnClearLists.Name = "btnClearLists";
            this.btnClearLists.Size = new System.Drawing.Size(110, 30);
            this.btnClearLists.TabIndex = 5;
            this.btnClearLists.Text = "Clear Lists";
            this.btnClearLists.Click += new System.EventHandler(this.btnClearLists_Click);
            // 
            // btnCllipboard
            // 
            this.btnCllipboard.UseVisualStyleBackColor = true;
            this.btnCllipboard.Location = new System.Drawing.Point(256, 352);
            this.btnCllipboard.Name = "btnCllipboard";
            this.btnCllipboard.Size = new System.Drawing.Size(130, 30);
            this.btnCllipboard.TabIndex = 6;
            this.btnCllipboard.Text = "Copy to Clipboard";
            this.btnCllipboard.Click += new System.EventHandler(this.btnCllipboard_Click);
            // 
            // btnClose
            // 
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Location = new System.Drawing.Point(1078, 352);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(110, 30);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click_1);
            // 
            // lblSpeed
            // 
            this.lblSpeed.Location = new System.Drawing.Point(12, 392);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.Size = new System.Drawing.Size(1176, 16);
            this.lblSpeed.TabIndex = 8;
            this.lblSpeed.Text = "Current Speed:";
            // 
            // lblBufferUSB
            // 
            this.lblBufferUSB.Location = new System.Drawing.Point(12, 412);
            this.lblBufferUSB.Name = "lblBufferUSB";
            this.lblBufferUSB.Size = new System.Drawing.Size(1176, 16);
            this.lblBufferUSB.TabIndex = 9;
            this.lblBufferUSB.Text = "Image Buffer";
            // 
            // lboxStatus
            // 
            this.lboxStatus.FormattingEnabled = true;
            this.lboxStatus.HorizontalScrollbar = true;
            this.lboxStatus.IntegralHeight = false;
            this.lboxStatus.Location = new System.Drawing.Point(12, 436);
            this.lboxStatus.Name = "lboxStatus";
            this.lboxStatus.Size = new System.Drawing.Size(770, 355);
            this.lboxStatus.TabIndex = 10;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(794, 436);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Sent Data";
            // 
            // lboxSent
            // 
            this.lboxSent.FormattingEnabled = true;
            this.lboxSent.HorizontalScrollbar = true;
            this.lboxSent.IntegralHeight = false;
            this.lboxSent.Location = new System.Drawing.Point(794, 454);
            this.lboxSent.Name = "lboxSent";
            this.lboxSent.Size = new System.Drawing.Size(394, 160);
            this.lboxSent.TabIndex = 12;
            // 
            // lboxThreads
            // 
            this.lboxThreads.FormattingEnabled = true;
            this.lboxThreads.HorizontalScrollbar = true;
            this.lboxThreads.IntegralHeight = false;
            this.lboxThreads.Location = new System.Drawing.Point(794, 626);
            this.lboxThreads.Name = "lboxThreads";
            this.lboxThreads.Size = new System.Drawing.Size(394, 165);
            this.lboxThreads.TabIndex = 13;
            // 
            // tmrUIUpdater
            // 
            this.tmrUIUpdater.Tick += new System.EventHandler(this.tmrUIUpdater_Tick);
            // 
            // ButtonTips
            // 
            this.ButtonTips.Popup += new System.Windows.Forms.PopupEventHandler(this.ButtonTips_Popup);
            // 
            // i700CScannerDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.Controls.Add(this.lboxThreads);
            this.Controls.Add(this.lboxSent);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lboxStatus);
            this.Controls.Add(this.lblBufferUSB);
            this.Controls.Add(this.lblSpeed);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnCllipboard);
            this.Controls.Add(this.btnClearLists);
            this.Controls.Add(this.btnInitiate);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "i700CScannerDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "i700C Scanner";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IOTest_FormClosing);
            this.Load += new System.EventHandler(this.ScannerDlg_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPickDelay)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
