/*
 * Lets the user choose a backup folder through a folder browser and shows the chosen path as the
 * link text. The last accepted path is kept in mBackupDestination for the life of the page, and
 * the browser reopens at that folder.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Microsoft.Windows.Forms.Navigation;
using System.Windows.Forms;

namespace Restore2
{
	/// <summary>
	/// Summary description for LocalDiskPathSelection.
	/// </summary>
	public class LocalDiskPathSelection: Microsoft.Windows.Forms.Navigation.Page
	{
	    /// <summary>
	    /// Null until the first OK in the folder browser; a later Cancel leaves the last accepted
	    /// path in place.
	    /// </summary>
	    private string mBackupDestination = null;
	    private System.Windows.Forms.Label label1;
	    private System.Windows.Forms.LinkLabel mBackupDestinationLinkLabel;
	    private System.Windows.Forms.FolderBrowserDialog mFolderBrowserDialog;
	    /// <summary>
	    /// Required designer variable.
	    /// </summary>
	    private System.ComponentModel.Container components = null;
	
		public LocalDiskPathSelection()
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
            this.mBackupDestinationLinkLabel = new System.Windows.Forms.LinkLabel();
            this.mFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(80, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(464, 64);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please select the path to your Gartelix Backup";
            // 
            // mBackupDestinationLinkLabel
            // 
            this.mBackupDestinationLinkLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mBackupDestinationLinkLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mBackupDestinationLinkLabel.Location = new System.Drawing.Point(72, 160);
            this.mBackupDestinationLinkLabel.Name = "mBackupDestinationLinkLabel";
            this.mBackupDestinationLinkLabel.Size = new System.Drawing.Size(608, 68);
            this.mBackupDestinationLinkLabel.TabIndex = 2;
            this.mBackupDestinationLinkLabel.TabStop = true;
            this.mBackupDestinationLinkLabel.Text = "Click here to select backup folder";
            this.mBackupDestinationLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mBackupDestinationLinkLabel_LinkClicked);
            // 
            // LocalDiskPathSelection
            // 
            this.Controls.Add(this.mBackupDestinationLinkLabel);
            this.Controls.Add(this.label1);
            this.Name = "LocalDiskPathSelection";
            this.Size = new System.Drawing.Size(760, 430);
            this.ResumeLayout(false);

	}
	#endregion

		private void mBackupJobRestoreLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Go(typeof(JobSelection));
		}

		private void mDisasterRecoveryLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		void mBackupDestinationLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Reset clears whatever the previous showing left behind, so every property the dialog
			// needs is set again below before each ShowDialog.
			mFolderBrowserDialog.Reset();
			mFolderBrowserDialog.Description = "Select a destination folder for your backups.";
			mFolderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
			// Only a path accepted earlier is preselected; on the first click the browser opens at
			// the Desktop root.
			if (mBackupDestination != null)
				mFolderBrowserDialog.SelectedPath = mBackupDestination;
			mFolderBrowserDialog.ShowNewFolderButton = true;
			DialogResult result = mFolderBrowserDialog.ShowDialog();
			// On Cancel neither the stored path nor the link text changes.
			if(result == DialogResult.OK)
			{
				mBackupDestination = mFolderBrowserDialog.SelectedPath;
				// Once a folder is chosen, the link shows its path in place of the prompt, and
				// clicking it again reopens the browser there.
				mBackupDestinationLinkLabel.Text = mFolderBrowserDialog.SelectedPath;
			}
		}
	}
}
