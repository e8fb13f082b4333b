/*
 * Shows a status window with a title and one line of message text, and hides the control box so
 * the user cannot close it. Setting Text accepts "Title;Message" and splits the string at the
 * first semicolon into the caption and the label. UpdateText changes only the label.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FentaRen
{
    /// <summary>
    /// Summary description for GenericModelessDialog.
    /// </summary>
    public class GenericModelessDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label MainText;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public GenericModelessDialog(string Title, string Text)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // A semicolon in Title would also set the label, but the next line overwrites it, so
            // the Text argument always wins.
            this.Text = Title;
            MainText.Text = Text;
            ControlBox = false;
        }

        public override string Text 
        {
            set
            {
                // Only the first semicolon splits the string; later ones stay in the message, so
                // "Calibrating;Pass 1;of 3" shows the message "Pass 1;of 3".
                int Divider = value.IndexOf(";");
               
                if(Divider == -1)
                {
                    base.Text = value;
                    return;

                }
                // A leading semicolon (Divider 0) leaves the caption unchanged and updates only
                // the message.
                if(Divider > 0) //0 or > 0
                {
                    base.Text = value.Substring(0,Divider);
                }

                // A trailing semicolon, as in "Calibrating;", gives an empty message through
                // Substring.
                if(value.Length > Divider) 
                    UpdateText(value.Substring(Divider+1));
                else
                     UpdateText("");

            }
            
        }


        public void UpdateText(String Text)
        {
            MainText.Text = Text;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericModelessDialog));
            this.MainText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // MainText
            // 
            this.MainText.Location = new System.Drawing.Point(13, 27);
            this.MainText.Name = "MainText";
            this.MainText.Size = new System.Drawing.Size(486, 23);
            this.MainText.TabIndex = 0;
            // 
            // GenericModelessDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(511, 70);
            this.Controls.Add(this.MainText);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GenericModelessDialog";
            this.Text = "Scanner Calibration";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
