namespace FentaRen
{
    partial class Edit_PhxNormDataDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.calTableTypeBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.txtVref = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtOffset1 = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.txtGain1 = new System.Windows.Forms.TextBox();
            this.txtGain2 = new System.Windows.Forms.TextBox();
            this.txtOffset2 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtGain3 = new System.Windows.Forms.TextBox();
            this.txtOffset3 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtGain4 = new System.Windows.Forms.TextBox();
            this.txtOffset4 = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtGain5 = new System.Windows.Forms.TextBox();
            this.txtOffset5 = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtGain6 = new System.Windows.Forms.TextBox();
            this.txtOffset6 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.LEDOnTime1 = new System.Windows.Forms.Label();
            this.txtLEDOnTime1 = new System.Windows.Forms.TextBox();
            this.txtLEDOnTime2 = new System.Windows.Forms.TextBox();
            this.LEDOnTime2 = new System.Windows.Forms.Label();
            this.txtLEDOnTime3 = new System.Windows.Forms.TextBox();
            this.LEDOnTime3 = new System.Windows.Forms.Label();
            this.txtLEDOnTime4 = new System.Windows.Forms.TextBox();
            this.LEDOnTime4 = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.label15 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.numColumn = new System.Windows.Forms.NumericUpDown();
            this.label16 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label25 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.btnCopyToAll = new System.Windows.Forms.Button();
            this.btnPerColIdentity = new System.Windows.Forms.Button();
            this.labelIMG3 = new System.Windows.Forms.Label();
            this.labelIMG2 = new System.Windows.Forms.Label();
            this.labelIMG1 = new System.Windows.Forms.Label();
            this.labelOMR = new System.Windows.Forms.Label();
            this.numColOffset4 = new System.Windows.Forms.NumericUpDown();
            this.numColGain4 = new System.Windows.Forms.NumericUpDown();
            this.numColOffset3 = new System.Windows.Forms.NumericUpDown();
            this.numColGain3 = new System.Windows.Forms.NumericUpDown();
            this.numColOffset2 = new System.Windows.Forms.NumericUpDown();
            this.numColGain2 = new System.Windows.Forms.NumericUpDown();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.numColOffset1 = new System.Windows.Forms.NumericUpDown();
            this.numColGain1 = new System.Windows.Forms.NumericUpDown();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtRGBCurrent = new System.Windows.Forms.TextBox();
            this.txtIRCurrent = new System.Windows.Forms.TextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.comboResMode = new System.Windows.Forms.ComboBox();
            this.comboImgMode = new System.Windows.Forms.ComboBox();
            this.comboOMRMode = new System.Windows.Forms.ComboBox();
            this.label30 = new System.Windows.Forms.Label();
            this.comboHead = new System.Windows.Forms.ComboBox();
            this.labelMode = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.calTableTypeBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColumn)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numColOffset4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColGain4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColOffset3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColGain3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColOffset2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColGain2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColOffset1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColGain1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtVref
            // 
            this.txtVref.Location = new System.Drawing.Point(481, 142);
            this.txtVref.Name = "txtVref";
            this.txtVref.Size = new System.Drawing.Size(52, 20);
            this.txtVref.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(449, 145);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Vref";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(28, 43);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Tap 1";
            // 
            // txtOffset1
            // 
            this.txtOffset1.Location = new System.Drawing.Point(81, 40);
            this.txtOffset1.Name = "txtOffset1";
            this.txtOffset1.Size = new System.Drawing.Size(100, 20);
            this.txtOffset1.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(109, 21);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "Offset";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(233, 21);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(29, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Gain";
            // 
            // txtGain1
            // 
            this.txtGain1.Location = new System.Drawing.Point(205, 40);
            this.txtGain1.Name = "txtGain1";
            this.txtGain1.Size = new System.Drawing.Size(100, 20);
            this.txtGain1.TabIndex = 8;
            // 
            // txtGain2
            // 
            this.txtGain2.Location = new System.Drawing.Point(205, 66);
            this.txtGain2.Name = "txtGain2";
            this.txtGain2.Size = new System.Drawing.Size(100, 20);
            this.txtGain2.TabIndex = 12;
            // 
            // txtOffset2
            // 
            this.txtOffset2.Location = new System.Drawing.Point(81, 66);
            this.txtOffset2.Name = "txtOffset2";
            this.txtOffset2.Size = new System.Drawing.Size(100, 20);
            this.txtOffset2.TabIndex = 11;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(28, 69);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 10;
            this.label6.Text = "Tap 2";
            // 
            // txtGain3
            // 
            this.txtGain3.Location = new System.Drawing.Point(205, 92);
            this.txtGain3.Name = "txtGain3";
            this.txtGain3.Size = new System.Drawing.Size(100, 20);
            this.txtGain3.TabIndex = 15;
            // 
            // txtOffset3
            // 
            this.txtOffset3.Location = new System.Drawing.Point(81, 92);
            this.txtOffset3.Name = "txtOffset3";
            this.txtOffset3.Size = new System.Drawing.Size(100, 20);
            this.txtOffset3.TabIndex = 14;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(28, 95);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(35, 13);
            this.label7.TabIndex = 13;
            this.label7.Text = "Tap 3";
            // 
            // txtGain4
            // 
            this.txtGain4.Location = new System.Drawing.Point(205, 118);
            this.txtGain4.Name = "txtGain4";
            this.txtGain4.Size = new System.Drawing.Size(100, 20);
            this.txtGain4.TabIndex = 18;
            // 
            // txtOffset4
            // 
            this.txtOffset4.Location = new System.Drawing.Point(81, 118);
            this.txtOffset4.Name = "txtOffset4";
            this.txtOffset4.Size = new System.Drawing.Size(100, 20);
            this.txtOffset4.TabIndex = 17;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(28, 121);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(35, 13);
            this.label8.TabIndex = 16;
            this.label8.Text = "Tap 4";
            // 
            // txtGain5
            // 
            this.txtGain5.Location = new System.Drawing.Point(205, 144);
            this.txtGain5.Name = "txtGain5";
            this.txtGain5.Size = new System.Drawing.Size(100, 20);
            this.txtGain5.TabIndex = 21;
            // 
            // txtOffset5
            // 
            this.txtOffset5.Location = new System.Drawing.Point(81, 144);
            this.txtOffset5.Name = "txtOffset5";
            this.txtOffset5.Size = new System.Drawing.Size(100, 20);
            this.txtOffset5.TabIndex = 20;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(28, 147);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(35, 13);
            this.label9.TabIndex = 19;
            this.label9.Text = "Tap 5";
            // 
            // txtGain6
            // 
            this.txtGain6.Location = new System.Drawing.Point(205, 170);
            this.txtGain6.Name = "txtGain6";
            this.txtGain6.Size = new System.Drawing.Size(100, 20);
            this.txtGain6.TabIndex = 24;
            // 
            // txtOffset6
            // 
            this.txtOffset6.Location = new System.Drawing.Point(81, 170);
            this.txtOffset6.Name = "txtOffset6";
            this.txtOffset6.Size = new System.Drawing.Size(100, 20);
            this.txtOffset6.TabIndex = 23;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(28, 173);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(35, 13);
            this.label10.TabIndex = 22;
            this.label10.Text = "Tap 6";
            // 
            // LEDOnTime1
            // 
            this.LEDOnTime1.Location = new System.Drawing.Point(27, 210);
            this.LEDOnTime1.Name = "LEDOnTime1";
            this.LEDOnTime1.Size = new System.Drawing.Size(162, 13);
            this.LEDOnTime1.TabIndex = 25;
            this.LEDOnTime1.Text = "LED Ch 1 On Time";
            this.LEDOnTime1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtLEDOnTime1
            // 
            this.txtLEDOnTime1.Location = new System.Drawing.Point(195, 207);
            this.txtLEDOnTime1.Name = "txtLEDOnTime1";
            this.txtLEDOnTime1.Size = new System.Drawing.Size(100, 20);
            this.txtLEDOnTime1.TabIndex = 26;
            // 
            // txtLEDOnTime2
            // 
            this.txtLEDOnTime2.Location = new System.Drawing.Point(195, 233);
            this.txtLEDOnTime2.Name = "txtLEDOnTime2";
            this.txtLEDOnTime2.Size = new System.Drawing.Size(100, 20);
            this.txtLEDOnTime2.TabIndex = 28;
            // 
            // LEDOnTime2
            // 
            this.LEDOnTime2.Location = new System.Drawing.Point(27, 236);
            this.LEDOnTime2.Name = "LEDOnTime2";
            this.LEDOnTime2.Size = new System.Drawing.Size(162, 13);
            this.LEDOnTime2.TabIndex = 27;
            this.LEDOnTime2.Text = "LED Ch 2 On Time";
            this.LEDOnTime2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtLEDOnTime3
            // 
            this.txtLEDOnTime3.Location = new System.Drawing.Point(195, 259);
            this.txtLEDOnTime3.Name = "txtLEDOnTime3";
            this.txtLEDOnTime3.Size = new System.Drawing.Size(100, 20);
            this.txtLEDOnTime3.TabIndex = 30;
            // 
            // LEDOnTime3
            // 
            this.LEDOnTime3.Location = new System.Drawing.Point(27, 262);
            this.LEDOnTime3.Name = "LEDOnTime3";
            this.LEDOnTime3.Size = new System.Drawing.Size(162, 13);
            this.LEDOnTime3.TabIndex = 29;
            this.LEDOnTime3.Text = "LED Ch 3 On Time";
            this.LEDOnTime3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtLEDOnTime4
            // 
            this.txtLEDOnTime4.Location = new System.Drawing.Point(195, 285);
            this.txtLEDOnTime4.Name = "txtLEDOnTime4";
            this.txtLEDOnTime4.Size = new System.Drawing.Size(100, 20);
            this.txtLEDOnTime4.TabIndex = 32;
            // 
            // LEDOnTime4
            // 
            this.LEDOnTime4.Location = new System.Drawing.Point(27, 288);
            this.LEDOnTime4.Name = "LEDOnTime4";
            this.LEDOnTime4.Size = new System.Drawing.Size(162, 13);
            this.LEDOnTime4.TabIndex = 31;
            this.LEDOnTime4.Text = "LED Ch 4 On Time";
            this.LEDOnTime4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(468, 41);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 33;
            this.btnClose.Text = "Cancel";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(313, 354);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(49, 13);
            this.label15.TabIndex = 34;
            this.label15.Text = "(X / 255)";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(468, 12);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 35;
            this.btnOK.Text = "Ok";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // numColumn
            // 
            this.numColumn.Location = new System.Drawing.Point(60, 31);
            this.numColumn.Name = "numColumn";
            this.numColumn.Size = new System.Drawing.Size(66, 20);
            this.numColumn.TabIndex = 36;
            this.numColumn.ValueChanged += new System.EventHandler(this.numColumn_ValueChanged);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(9, 33);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(45, 13);
            this.label16.TabIndex = 37;
            this.label16.Text = "Column:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label25);
            this.groupBox1.Controls.Add(this.label24);
            this.groupBox1.Controls.Add(this.btnCopyToAll);
            this.groupBox1.Controls.Add(this.btnPerColIdentity);
            this.groupBox1.Controls.Add(this.labelIMG3);
            this.groupBox1.Controls.Add(this.labelIMG2);
            this.groupBox1.Controls.Add(this.labelIMG1);
            this.groupBox1.Controls.Add(this.labelOMR);
            this.groupBox1.Controls.Add(this.numColOffset4);
            this.groupBox1.Controls.Add(this.numColGain4);
            this.groupBox1.Controls.Add(this.numColOffset3);
            this.groupBox1.Controls.Add(this.numColGain3);
            this.groupBox1.Controls.Add(this.numColOffset2);
            this.groupBox1.Controls.Add(this.numColGain2);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.numColOffset1);
            this.groupBox1.Controls.Add(this.numColGain1);
            this.groupBox1.Controls.Add(this.numColumn);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Location = new System.Drawing.Point(16, 432);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(356, 164);
            this.groupBox1.TabIndex = 38;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Column-based calibration values";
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
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(207, 138);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(49, 13);
            this.label24.TabIndex = 57;
            this.label24.Text = "16 bit sig";
            // 
            // btnCopyToAll
            // 
            this.btnCopyToAll.Location = new System.Drawing.Point(12, 100);
            this.btnCopyToAll.Name = "btnCopyToAll";
            this.btnCopyToAll.Size = new System.Drawing.Size(75, 23);
            this.btnCopyToAll.TabIndex = 56;
            this.btnCopyToAll.Text = "Copy -> All";
            this.btnCopyToAll.UseVisualStyleBackColor = true;
            this.btnCopyToAll.Click += new System.EventHandler(this.btnCopyToAll_Click);
            // 
            // btnPerColIdentity
            // 
            this.btnPerColIdentity.Location = new System.Drawing.Point(12, 70);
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
            this.labelIMG3.Text = "IMG3";
            this.labelIMG3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelIMG2
            // 
            this.labelIMG2.Location = new System.Drawing.Point(138, 86);
            this.labelIMG2.Name = "labelIMG2";
            this.labelIMG2.Size = new System.Drawing.Size(56, 13);
            this.labelIMG2.TabIndex = 52;
            this.labelIMG2.Text = "IMG2";
            this.labelIMG2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelIMG1
            // 
            this.labelIMG1.Location = new System.Drawing.Point(138, 60);
            this.labelIMG1.Name = "labelIMG1";
            this.labelIMG1.Size = new System.Drawing.Size(56, 13);
            this.labelIMG1.TabIndex = 51;
            this.labelIMG1.Text = "IMG1";
            this.labelIMG1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelOMR
            // 
            this.labelOMR.Location = new System.Drawing.Point(138, 33);
            this.labelOMR.Name = "labelOMR";
            this.labelOMR.Size = new System.Drawing.Size(56, 13);
            this.labelOMR.TabIndex = 50;
            this.labelOMR.Text = "OMR";
            this.labelOMR.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numColOffset4
            // 
            this.numColOffset4.Location = new System.Drawing.Point(200, 110);
            this.numColOffset4.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numColOffset4.Minimum = new decimal(new int[] {
            32767,
            0,
            0,
            -2147483648});
            this.numColOffset4.Name = "numColOffset4";
            this.numColOffset4.Size = new System.Drawing.Size(63, 20);
            this.numColOffset4.TabIndex = 47;
            // 
            // numColGain4
            // 
            this.numColGain4.Location = new System.Drawing.Point(271, 110);
            this.numColGain4.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numColGain4.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numColGain4.Name = "numColGain4";
            this.numColGain4.Size = new System.Drawing.Size(63, 20);
            this.numColGain4.TabIndex = 46;
            // 
            // numColOffset3
            // 
            this.numColOffset3.Location = new System.Drawing.Point(200, 84);
            this.numColOffset3.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numColOffset3.Minimum = new decimal(new int[] {
            32767,
            0,
            0,
            -2147483648});
            this.numColOffset3.Name = "numColOffset3";
            this.numColOffset3.Size = new System.Drawing.Size(63, 20);
            this.numColOffset3.TabIndex = 45;
            // 
            // numColGain3
            // 
            this.numColGain3.Location = new System.Drawing.Point(271, 84);
            this.numColGain3.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numColGain3.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numColGain3.Name = "numColGain3";
            this.numColGain3.Size = new System.Drawing.Size(63, 20);
            this.numColGain3.TabIndex = 44;
            // 
            // numColOffset2
            // 
            this.numColOffset2.Location = new System.Drawing.Point(200, 58);
            this.numColOffset2.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numColOffset2.Minimum = new decimal(new int[] {
            32767,
            0,
            0,
            -2147483648});
            this.numColOffset2.Name = "numColOffset2";
            this.numColOffset2.Size = new System.Drawing.Size(63, 20);
            this.numColOffset2.TabIndex = 43;
            // 
            // numColGain2
            // 
            this.numColGain2.Location = new System.Drawing.Point(271, 58);
            this.numColGain2.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numColGain2.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numColGain2.Name = "numColGain2";
            this.numColGain2.Size = new System.Drawing.Size(63, 20);
            this.numColGain2.TabIndex = 42;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(280, 15);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(29, 13);
            this.label18.TabIndex = 41;
            this.label18.Text = "Gain";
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
            32767,
            0,
            0,
            0});
            this.numColOffset1.Minimum = new decimal(new int[] {
            32767,
            0,
            0,
            -2147483648});
            this.numColOffset1.Name = "numColOffset1";
            this.numColOffset1.Size = new System.Drawing.Size(63, 20);
            this.numColOffset1.TabIndex = 39;
            // 
            // numColGain1
            // 
            this.numColGain1.Location = new System.Drawing.Point(271, 31);
            this.numColGain1.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numColGain1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numColGain1.Name = "numColGain1";
            this.numColGain1.Size = new System.Drawing.Size(63, 20);
            this.numColGain1.TabIndex = 38;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtLEDOnTime4);
            this.groupBox2.Controls.Add(this.LEDOnTime4);
            this.groupBox2.Controls.Add(this.txtLEDOnTime3);
            this.groupBox2.Controls.Add(this.LEDOnTime3);
            this.groupBox2.Controls.Add(this.txtLEDOnTime2);
            this.groupBox2.Controls.Add(this.LEDOnTime2);
            this.groupBox2.Controls.Add(this.txtLEDOnTime1);
            this.groupBox2.Controls.Add(this.LEDOnTime1);
            this.groupBox2.Controls.Add(this.txtGain6);
            this.groupBox2.Controls.Add(this.txtOffset6);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.txtGain5);
            this.groupBox2.Controls.Add(this.txtOffset5);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.txtGain4);
            this.groupBox2.Controls.Add(this.txtOffset4);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.txtGain3);
            this.groupBox2.Controls.Add(this.txtOffset3);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.txtGain2);
            this.groupBox2.Controls.Add(this.txtOffset2);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txtGain1);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.txtOffset1);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Location = new System.Drawing.Point(11, 106);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(360, 318);
            this.groupBox2.TabIndex = 39;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tap-based calibration values";
            // 
            // txtRGBCurrent
            // 
            this.txtRGBCurrent.Location = new System.Drawing.Point(481, 170);
            this.txtRGBCurrent.Name = "txtRGBCurrent";
            this.txtRGBCurrent.Size = new System.Drawing.Size(52, 20);
            this.txtRGBCurrent.TabIndex = 33;
            // 
            // txtIRCurrent
            // 
            this.txtIRCurrent.Location = new System.Drawing.Point(481, 196);
            this.txtIRCurrent.Name = "txtIRCurrent";
            this.txtIRCurrent.Size = new System.Drawing.Size(52, 20);
            this.txtIRCurrent.TabIndex = 34;
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(384, 173);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(91, 13);
            this.label26.TabIndex = 35;
            this.label26.Text = "RGB LED Current";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(396, 199);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(79, 13);
            this.label27.TabIndex = 36;
            this.label27.Text = "IR LED Current";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(44, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 87;
            this.label2.Text = "Resolution:";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(35, 45);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(69, 13);
            this.label28.TabIndex = 86;
            this.label28.Text = "Image Mode:";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(39, 18);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(65, 13);
            this.label29.TabIndex = 85;
            this.label29.Text = "OMR Mode:";
            // 
            // comboResMode
            // 
            this.comboResMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboResMode.FormattingEnabled = true;
            this.comboResMode.Items.AddRange(new object[] {
            "0 = 200 x 200 DPI",
            "1 = 240 x 240 DPI",
            "2 = 300 x 300 DPI",
            "3 = 600 x 600 DPI"});
            this.comboResMode.Location = new System.Drawing.Point(109, 66);
            this.comboResMode.Name = "comboResMode";
            this.comboResMode.Size = new System.Drawing.Size(154, 21);
            this.comboResMode.TabIndex = 84;
            this.comboResMode.SelectedIndexChanged += new System.EventHandler(this.comboResMode_SelectedIndexChanged);
            // 
            // comboImgMode
            // 
            this.comboImgMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboImgMode.FormattingEnabled = true;
            this.comboImgMode.Items.AddRange(new object[] {
            "0 = No Image Stream",
            "1 = Infra Red",
            "2 = Red",
            "3 = Green",
            "4 = Blue",
            "5 = Grayscale (1 pass)",
            "6 = RGB (Full Color)"});
            this.comboImgMode.Location = new System.Drawing.Point(109, 40);
            this.comboImgMode.Name = "comboImgMode";
            this.comboImgMode.Size = new System.Drawing.Size(154, 21);
            this.comboImgMode.TabIndex = 83;
            this.comboImgMode.SelectedIndexChanged += new System.EventHandler(this.comboImgMode_SelectedIndexChanged);
            // 
            // comboOMRMode
            // 
            this.comboOMRMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboOMRMode.FormattingEnabled = true;
            this.comboOMRMode.Items.AddRange(new object[] {
            "1 = Infra Red",
            "2 = Red"});
            this.comboOMRMode.Location = new System.Drawing.Point(109, 14);
            this.comboOMRMode.Name = "comboOMRMode";
            this.comboOMRMode.Size = new System.Drawing.Size(154, 21);
            this.comboOMRMode.TabIndex = 82;
            this.comboOMRMode.SelectedIndexChanged += new System.EventHandler(this.comboOMRMode_SelectedIndexChanged);
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(284, 20);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(36, 13);
            this.label30.TabIndex = 89;
            this.label30.Text = "Head:";
            // 
            // comboHead
            // 
            this.comboHead.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboHead.FormattingEnabled = true;
            this.comboHead.Items.AddRange(new object[] {
            "0 = Top Head",
            "1 = Bottom Head"});
            this.comboHead.Location = new System.Drawing.Point(324, 16);
            this.comboHead.Name = "comboHead";
            this.comboHead.Size = new System.Drawing.Size(114, 21);
            this.comboHead.TabIndex = 88;
            this.comboHead.SelectedIndexChanged += new System.EventHandler(this.comboHead_SelectedIndexChanged);
            // 
            // labelMode
            // 
            this.labelMode.Location = new System.Drawing.Point(324, 56);
            this.labelMode.Name = "labelMode";
            this.labelMode.Size = new System.Drawing.Size(114, 16);
            this.labelMode.TabIndex = 90;
            this.labelMode.Text = "Mode Number:";
            // 
            // groupBox3
            // 
            this.groupBox3.Location = new System.Drawing.Point(378, 106);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(162, 121);
            this.groupBox3.TabIndex = 91;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Read Head Settings";
            // 
            // Edit_PhxNormDataDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(555, 613);
            this.Controls.Add(this.labelMode);
            this.Controls.Add(this.label30);
            this.Controls.Add(this.comboHead);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label28);
            this.Controls.Add(this.label29);
            this.Controls.Add(this.comboResMode);
            this.Controls.Add(this.comboImgMode);
            this.Controls.Add(this.comboOMRMode);
            this.Controls.Add(this.label27);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label26);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.txtIRCurrent);
            this.Controls.Add(this.txtRGBCurrent);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtVref);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Edit_PhxNormDataDlg";
            this.Text = "i700c Normalization Table and Power Settings Editor";
            ((System.ComponentModel.ISupportInitialize)(this.calTableTypeBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColumn)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numColOffset4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColGain4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColOffset3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColGain3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColOffset2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColGain2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColOffset1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numColGain1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.BindingSource calTableTypeBindingSource;
        private System.Windows.Forms.TextBox txtVref;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtOffset1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtGain1;
        private System.Windows.Forms.TextBox txtGain2;
        private System.Windows.Forms.TextBox txtOffset2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtGain3;
        private System.Windows.Forms.TextBox txtOffset3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtGain4;
        private System.Windows.Forms.TextBox txtOffset4;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtGain5;
        private System.Windows.Forms.TextBox txtOffset5;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtGain6;
        private System.Windows.Forms.TextBox txtOffset6;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label LEDOnTime1;
        private System.Windows.Forms.TextBox txtLEDOnTime1;
        private System.Windows.Forms.TextBox txtLEDOnTime2;
        private System.Windows.Forms.Label LEDOnTime2;
        private System.Windows.Forms.TextBox txtLEDOnTime3;
        private System.Windows.Forms.Label LEDOnTime3;
        private System.Windows.Forms.TextBox txtLEDOnTime4;
        private System.Windows.Forms.Label LEDOnTime4;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.NumericUpDown numColumn;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.NumericUpDown numColOffset1;
        private System.Windows.Forms.NumericUpDown numColGain1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.NumericUpDown numColOffset4;
        private System.Windows.Forms.NumericUpDown numColGain4;
        private System.Windows.Forms.NumericUpDown numColOffset3;
        private System.Windows.Forms.NumericUpDown numColGain3;
        private System.Windows.Forms.NumericUpDown numColOffset2;
        private System.Windows.Forms.NumericUpDown numColGain2;
        private System.Windows.Forms.Label labelIMG3;
        private System.Windows.Forms.Label labelIMG2;
        private System.Windows.Forms.Label labelIMG1;
        private System.Windows.Forms.Label labelOMR;
        private System.Windows.Forms.Button btnCopyToAll;
        private System.Windows.Forms.Button btnPerColIdentity;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox txtRGBCurrent;
        private System.Windows.Forms.TextBox txtIRCurrent;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.ComboBox comboResMode;
        private System.Windows.Forms.ComboBox comboImgMode;
        private System.Windows.Forms.ComboBox comboOMRMode;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.ComboBox comboHead;
        private System.Windows.Forms.Label labelMode;
        private System.Windows.Forms.GroupBox groupBox3;
    }
}
