/*
 * First wizard page. It offers two ways to restore: from a backup job configured on this computer,
 * or by pointing at the place where backups are stored. Each link calls Go with the next page's
 * type. This page keeps no state of its own and writes nothing to the shared wizard table.
 */
using System;
using Microsoft.Windows.Forms.Navigation;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Restore2
{
	/// <summary>
	/// Summary description for Home.
	/// </summary>
	public class Home : Microsoft.Windows.Forms.Navigation.Page
	{
		
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.LinkLabel mBackupJobRestoreLinkLabel;
		private System.Windows.Forms.LinkLabel mDisasterRecoveryLinkLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Home()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.mBackupJobRestoreLinkLabel = new System.Windows.Forms.LinkLabel();
			this.mDisasterRecoveryLinkLabel = new System.Windows.Forms.LinkLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(80, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(464, 64);
			this.label1.TabIndex = 0;
			this.label1.Text = "Welcome to the Gartelix Restore Wizard. What do you want to do?";
			// 
			// mBackupJobRestoreLinkLabel
			// 
			this.mBackupJobRestoreLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mBackupJobRestoreLinkLabel.Location = new System.Drawing.Point(64, 104);
			this.mBackupJobRestoreLinkLabel.Name = "mBackupJobRestoreLinkLabel";
			this.mBackupJobRestoreLinkLabel.Size = new System.Drawing.Size(552, 23);
			this.mBackupJobRestoreLinkLabel.TabIndex = 1;
			this.mBackupJobRestoreLinkLabel.TabStop = true;
			this.mBackupJobRestoreLinkLabel.Text = "Restore files from an existing Gartelix Backup Job";
			this.mBackupJobRestoreLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mBackupJobRestoreLinkLabel_LinkClicked);
			// 
			// mDisasterRecoveryLinkLabel
			// 
			this.mDisasterRecoveryLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mDisasterRecoveryLinkLabel.Location = new System.Drawing.Point(64, 200);
			this.mDisasterRecoveryLinkLabel.Name = "mDisasterRecoveryLinkLabel";
			this.mDisasterRecoveryLinkLabel.Size = new System.Drawing.Size(616, 23);
			this.mDisasterRecoveryLinkLabel.TabIndex = 1;
			this.mDisasterRecoveryLinkLabel.TabStop = true;
			this.mDisasterRecoveryLinkLabel.Text = "Restore files by specifying the location where the backups are stored";
			this.mDisasterRecoveryLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mDisasterRecoveryLinkLabel_LinkClicked);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(88, 136);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(536, 40);
			this.label2.TabIndex = 2;
			this.label2.Text = "Select this option to restore files or file revisions from an existing Gartelix Back" +
				"up Job running on this computer.";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(88, 232);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(600, 56);
			this.label3.TabIndex = 2;
			this.label3.Text = "Select this option if you want to restore files that were backed up by Gartelix on a" +
				"nother computer, or if the Backup Job that stored the files no longer exists.  Y" +
				"ou will need to specify the path to the Backup Store containing the files to be" +
				" restored.";
			// 
			// Home
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.mBackupJobRestoreLinkLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mDisasterRecoveryLinkLabel);
			this.Controls.Add(this.label3);
			this.Name = "Home";
			this.Size = new System.Drawing.Size(760, 430);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Whether this move succeeds is decided by JobSelection.CanEnter, which refuses and shows
		/// a message when no jobs were found.
		/// </summary>
		private void mBackupJobRestoreLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Go(typeof(JobSelection));
		}

		/// <summary>
		/// Starts the path that asks for a store type and location instead of using a configured
		/// job.
		/// </summary>
		private void mDisasterRecoveryLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Go(typeof(DestinationTypeSelection));
		}
	}
}
