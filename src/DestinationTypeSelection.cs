/*
 * Wizard page where the user says where an existing backup is stored. The Local Disk and Network
 * Shared Folder links each open a folder browser. On OK they write a store type and the chosen
 * folder into the Hashtable held in Frame.Tag, which is the wizard state the pages share, and they
 * show the folder on the page. GoNextPage reads the same table and moves to JobSelection2 only
 * after both keys exist. The Internet Disk, FTP and Removable Storage links are created disabled,
 * so only the two folder links can record a choice.
 */
using System;
using Microsoft.Windows.Forms.Navigation;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Restore2
{
	/// <summary>
	/// Summary description for DestinationTypeSelection.
	/// </summary>
	public class DestinationTypeSelection : Microsoft.Windows.Forms.Navigation.Page
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Shows the most recently accepted folder. It stays empty until a folder dialog returns OK
		/// on this page instance.
		/// </summary>
		private System.Windows.Forms.Label mRestoringFromLabel;
		private System.Windows.Forms.LinkLabel mLocalLinkLabel;
		private System.Windows.Forms.LinkLabel mGartelixInternetDiskLinkLabel;
		private System.Windows.Forms.LinkLabel mFTPLinkLabel;
		/// <summary>
		/// One dialog is shared by the local and network handlers. Each handler calls Reset first
		/// so that the description, path and root left by the other one do not carry over.
		/// </summary>
		private System.Windows.Forms.FolderBrowserDialog mFolderBrowserDialog;
		private System.Windows.Forms.LinkLabel mNetworklinkLabel;
		private System.Windows.Forms.LinkLabel mRemovablelinkLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DestinationTypeSelection()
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
			this.mLocalLinkLabel = new System.Windows.Forms.LinkLabel();
			this.mGartelixInternetDiskLinkLabel = new System.Windows.Forms.LinkLabel();
			this.mFTPLinkLabel = new System.Windows.Forms.LinkLabel();
			this.mRestoringFromLabel = new System.Windows.Forms.Label();
			this.mFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.mNetworklinkLabel = new System.Windows.Forms.LinkLabel();
			this.mRemovablelinkLabel = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(80, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(464, 64);
			this.label1.TabIndex = 0;
			this.label1.Text = "Where is your Gartelix Backup?";
			// 
			// mLocalLinkLabel
			// 
			this.mLocalLinkLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mLocalLinkLabel.Location = new System.Drawing.Point(80, 104);
			this.mLocalLinkLabel.Name = "mLocalLinkLabel";
			this.mLocalLinkLabel.Size = new System.Drawing.Size(112, 23);
			this.mLocalLinkLabel.TabIndex = 2;
			this.mLocalLinkLabel.TabStop = true;
			this.mLocalLinkLabel.Text = "Local Disk";
			this.mLocalLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mLocalLinkLabel_LinkClicked);
			// 
			// mGartelixInternetDiskLinkLabel
			// 
			this.mGartelixInternetDiskLinkLabel.Enabled = false;
			this.mGartelixInternetDiskLinkLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mGartelixInternetDiskLinkLabel.Location = new System.Drawing.Point(80, 216);
			this.mGartelixInternetDiskLinkLabel.Name = "mGartelixInternetDiskLinkLabel";
			this.mGartelixInternetDiskLinkLabel.Size = new System.Drawing.Size(208, 23);
			this.mGartelixInternetDiskLinkLabel.TabIndex = 2;
			this.mGartelixInternetDiskLinkLabel.TabStop = true;
			this.mGartelixInternetDiskLinkLabel.Text = "On a Gartelix Internet Disk";
			// 
			// mFTPLinkLabel
			// 
			this.mFTPLinkLabel.Enabled = false;
			this.mFTPLinkLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mFTPLinkLabel.Location = new System.Drawing.Point(80, 256);
			this.mFTPLinkLabel.Name = "mFTPLinkLabel";
			this.mFTPLinkLabel.Size = new System.Drawing.Size(160, 23);
			this.mFTPLinkLabel.TabIndex = 2;
			this.mFTPLinkLabel.TabStop = true;
			this.mFTPLinkLabel.Text = "On a FTP server";
			// 
			// mRestoringFromLabel
			// 
			this.mRestoringFromLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mRestoringFromLabel.Location = new System.Drawing.Point(80, 296);
			this.mRestoringFromLabel.Name = "mRestoringFromLabel";
			this.mRestoringFromLabel.Size = new System.Drawing.Size(592, 56);
			this.mRestoringFromLabel.TabIndex = 3;
			// 
			// mNetworklinkLabel
			// 
			this.mNetworklinkLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mNetworklinkLabel.Location = new System.Drawing.Point(80, 136);
			this.mNetworklinkLabel.Name = "mNetworklinkLabel";
			this.mNetworklinkLabel.Size = new System.Drawing.Size(216, 23);
			this.mNetworklinkLabel.TabIndex = 2;
			this.mNetworklinkLabel.TabStop = true;
			this.mNetworklinkLabel.Text = "Network Shared Folder";
			this.mNetworklinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mNetworklinkLabel_LinkClicked);
			// 
			// mRemovablelinkLabel
			// 
			this.mRemovablelinkLabel.Enabled = false;
			this.mRemovablelinkLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mRemovablelinkLabel.Location = new System.Drawing.Point(80, 176);
			this.mRemovablelinkLabel.Name = "mRemovablelinkLabel";
			this.mRemovablelinkLabel.Size = new System.Drawing.Size(280, 23);
			this.mRemovablelinkLabel.TabIndex = 2;
			this.mRemovablelinkLabel.TabStop = true;
			this.mRemovablelinkLabel.Text = "Removable Storage, including iPod";
			this.mRemovablelinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mRemovablelinkLabel_LinkClicked);
			// 
			// DestinationTypeSelection
			// 
			this.Controls.Add(this.mRestoringFromLabel);
			this.Controls.Add(this.mLocalLinkLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mGartelixInternetDiskLinkLabel);
			this.Controls.Add(this.mFTPLinkLabel);
			this.Controls.Add(this.mNetworklinkLabel);
			this.Controls.Add(this.mRemovablelinkLabel);
			this.Name = "DestinationTypeSelection";
			this.Size = new System.Drawing.Size(760, 430);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returning false keeps the wizard on this page. The check is on keys rather than on
		/// clicks, so a store type and location recorded earlier in the session are enough to
		/// continue.
		/// </summary>
		public override bool GoNextPage()
		{
			Hashtable h = (Hashtable)Frame.Tag;

			if (!h.ContainsKey("store_type") || !h.ContainsKey("store_location"))
				return false;

			Go(typeof(JobSelection2));

			return true;
		}
		
		
		
		private void mLocalLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Hashtable h = (Hashtable)Frame.Tag;

			string old_path = null;
			// The previous path is offered only when the earlier choice was also a local disk. For
			// example, if store_type is "Tanagra.FileCopy", the dialog opens with no preselected
			// folder.
			if (h.ContainsKey("store_type") && (string)h["store_type"] == "Tanagra.HardDisk")
				old_path = (string)h["store_location"];

			mFolderBrowserDialog.Reset();
			mFolderBrowserDialog.Description = "Select the Gartelix folder containing your backups";
			mFolderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
			if (old_path != null)
				mFolderBrowserDialog.SelectedPath = old_path;
			mFolderBrowserDialog.ShowNewFolderButton = true;

			DialogResult res = mFolderBrowserDialog.ShowDialog();
			// On Cancel, the table and the label keep their earlier values, so a previous choice
			// still satisfies GoNextPage.
			if (res == DialogResult.OK)
			{
				// Type and location are written together, so the two keys GoNextPage checks always
				// describe the same choice.
				h["store_type"] = "Tanagra.HardDisk";
				h["store_location"] = mFolderBrowserDialog.SelectedPath;
				this.mRestoringFromLabel.Text = mFolderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// Same flow as the local handler. It tags the choice "Tanagra.FileCopy" and prefills only
		/// from an earlier FileCopy choice.
		/// </summary>
		private void mNetworklinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Hashtable h = (Hashtable)Frame.Tag;

			string old_path = null;
			if (h.ContainsKey("store_type") && (string)h["store_type"] == "Tanagra.FileCopy")
				old_path = (string)h["store_location"];

			mFolderBrowserDialog.Reset();
			mFolderBrowserDialog.Description = "Select the Gartelix folder containing your backups";
			mFolderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
			if (old_path != null)
				mFolderBrowserDialog.SelectedPath = old_path;
			mFolderBrowserDialog.ShowNewFolderButton = true;

			DialogResult res = mFolderBrowserDialog.ShowDialog();
			if (res == DialogResult.OK)
			{
				h["store_type"] = "Tanagra.FileCopy";
				h["store_location"] = mFolderBrowserDialog.SelectedPath;
				this.mRestoringFromLabel.Text = mFolderBrowserDialog.SelectedPath;
			}
		}

		private void mRemovablelinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Hashtable h = (Hashtable)Frame.Tag;

			string old_path = null;
			if (h.ContainsKey("store_type"))
				if ((string)h["store_type"] == "Tanagra.RemovableStorage" || 
					(string)h["store_type"] == "Tanagra.iPod")
					old_path = (string)h["store_location"];
		}
	}
}
