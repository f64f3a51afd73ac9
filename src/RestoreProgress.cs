/*
 * Wizard page that shows a fixed restoring heading, a status label that starts at "Scanning...",
 * and a Cancel Restore button whose click only sets a flag. Moving forward always navigates to
 * RestoreComplete.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Tanagra.BMU.BusinessLogic;
using Microsoft.Windows.Forms.Navigation;

namespace Restore2
{
    public class RestoreProgress : Microsoft.Windows.Forms.Navigation.Page
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label mStatusLabel;

        /// <summary>
        /// Set to true by the Cancel Restore button and never cleared anywhere in this class.
        /// </summary>
        private bool mCancelled = false;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public RestoreProgress()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

        /// <summary>
        /// Unlike the destination page, this never keeps the wizard here: it navigates to
        /// RestoreComplete unconditionally and returns true.
        /// </summary>
        public override bool GoNextPage()
        {
            Go(typeof(RestoreComplete));
            return true;
        }

        #region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.mStatusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(80, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(464, 48);
            this.label1.TabIndex = 2;
            this.label1.Text = "Restoring...";
            // 
            // button1
            // 
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.button1.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.button1.Location = new System.Drawing.Point(528, 288);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(144, 40);
            this.button1.TabIndex = 3;
            this.button1.Text = "Cancel Restore";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // mStatusLabel
            // 
            this.mStatusLabel.Location = new System.Drawing.Point(88, 128);
            this.mStatusLabel.Name = "mStatusLabel";
            this.mStatusLabel.Size = new System.Drawing.Size(464, 56);
            this.mStatusLabel.TabIndex = 4;
            this.mStatusLabel.Text = "Scanning...";
            // 
            // RestoreProgress
            // 
            this.Controls.Add(this.mStatusLabel);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Name = "RestoreProgress";
            this.Size = new System.Drawing.Size(700, 360);
            this.ResumeLayout(false);

        }
		#endregion

        private void button1_Click(object sender, System.EventArgs e)
        {
            // Only records the request; the click itself stops nothing and does not navigate.
            mCancelled = true;
        }
    }
}
