namespace FentaRen
{
    partial class Measurements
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Measurements));
            this.MeasurementsText = new System.Windows.Forms.ListBox();
            this.CloseButton = new System.Windows.Forms.Button();
            this.Copy = new System.Windows.Forms.Button();
            this.Linearity = new System.Windows.Forms.Button();
            this.MeasureHead = new System.Windows.Forms.Button();
            this.btnSkew = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // MeasurementsText
            // 
            this.MeasurementsText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MeasurementsText.FormattingEnabled = true;
            this.MeasurementsText.Location = new System.Drawing.Point(12, 12);
            this.MeasurementsText.Name = "MeasurementsText";
            this.MeasurementsText.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.MeasurementsText.Size = new System.Drawing.Size(563, 433);
            this.MeasurementsText.TabIndex = 0;
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseButton.Location = new System.Drawing.Point(611, 25);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(75, 23);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.Close_Click);
            // 
            // Copy
            // 
            this.Copy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Copy.Location = new System.Drawing.Point(611, 55);
            this.Copy.Name = "Copy";
            this.Copy.Size = new System.Drawing.Size(75, 23);
            this.Copy.TabIndex = 2;
            this.Copy.Text = "Copy";
            this.Copy.UseVisualStyleBackColor = true;
            this.Copy.Click += new System.EventHandler(this.Copy_Click);
            // 
            // Linearity
            // 
            this.Linearity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Linearity.Location = new System.Drawing.Point(611, 171);
            this.Linearity.Name = "Linearity";
            this.Linearity.Size = new System.Drawing.Size(75, 23);
            this.Linearity.TabIndex = 3;
            this.Linearity.Text = "Linearity";
            this.Linearity.UseVisualStyleBackColor = true;
            this.Linearity.Click += new System.EventHandler(this.Linearity_Click);
            // 
            // MeasureHead
            // 
            this.MeasureHead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MeasureHead.Location = new System.Drawing.Point(611, 142);
            this.MeasureHead.Name = "MeasureHead";
            this.MeasureHead.Size = new System.Drawing.Size(75, 23);
            this.MeasureHead.TabIndex = 4;
            this.MeasureHead.Text = "Head";
            this.MeasureHead.UseVisualStyleBackColor = true;
            this.MeasureHead.Click += new System.EventHandler(this.MeasureHead_Click);
            // 
            // btnSkew
            // 
            this.btnSkew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSkew.Location = new System.Drawing.Point(611, 200);
            this.btnSkew.Name = "btnSkew";
            this.btnSkew.Size = new System.Drawing.Size(75, 23);
            this.btnSkew.TabIndex = 5;
            this.btnSkew.Text = "Skew";
            this.btnSkew.UseVisualStyleBackColor = true;
            this.btnSkew.Click += new System.EventHandler(this.btnSkew_Click);
            // 
            // Measurements
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(706, 459);
            this.Controls.Add(this.btnSkew);
            this.Controls.Add(this.MeasureHead);
            this.Controls.Add(this.Linearity);
            this.Controls.Add(this.Copy);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.MeasurementsText);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Measurements";
            this.Text = "Measurements";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox MeasurementsText;
        private System.Windows.Forms.Button CloseButton;
        private System.Windows.Forms.Button Copy;
        private System.Windows.Forms.Button Linearity;
        private System.Windows.Forms.Button MeasureHead;
        private System.Windows.Forms.Button btnSkew;
    }
}
