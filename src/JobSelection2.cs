/*
 * Lists the backup jobs found under the chosen store location and records the one the user picks.
 * Each time the page is entered, LoadInstances clears the list and rescans the disk, reading
 * "store_location" from the Hashtable shared between pages through Frame.Tag. GoNextPage writes
 * the selected item's name to "job_name" in that Hashtable, which RebuildManifest later passes on
 * as "usermachine", and then moves to RebuildManifest.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using Microsoft.Windows.Forms.Navigation;
using XMLSettings;
using Tanagra.Utility;
using Tanagra.DataClad;
using Tanagra.DataClad.Providers;


namespace Restore2
{
	/// <summary>
	/// Summary description for JobSelection2.
	/// </summary>
	public class JobSelection2 : Microsoft.Windows.Forms.Navigation.Page
	{
		/// <summary>
		/// Carries one list entry; ToString returns the name, which is the text the ListBox
		/// displays for it.
		/// </summary>
		class JobListItem
		{
			public string Name { get {return mName; } set { mName = value; } }
			public string InstanceId { get {return mInstanceId; } set { mInstanceId = value; } }
			public Settings InstanceSettings { get {return mSettings; } set { mSettings = value; } }

			public JobListItem() { }
			public JobListItem(string name, string instanceId, Settings settings) { Name = name; InstanceId = instanceId; InstanceSettings = settings; }

			public override string ToString() { return mName; }

			private string mName;
			private string mInstanceId;
			private Settings mSettings;
		}

		private System.Windows.Forms.ListBox mInstancesListBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public JobSelection2()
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
			this.mInstancesListBox = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mInstancesListBox
			// 
			this.mInstancesListBox.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mInstancesListBox.ItemHeight = 19;
			this.mInstancesListBox.Location = new System.Drawing.Point(80, 96);
			this.mInstancesListBox.Name = "mInstancesListBox";
			this.mInstancesListBox.Size = new System.Drawing.Size(504, 118);
			this.mInstancesListBox.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(80, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(464, 64);
			this.label1.TabIndex = 3;
			this.label1.Text = "Select the Backup Job whose files you want to restore, then click Next.";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(80, 240);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(504, 32);
			this.label2.TabIndex = 4;
			this.label2.Text = "If you don\'t see the Backup Job you\'re looking for, hit the Back button and selec" +
				"t \"Restore files by specifying location...\"";
			// 
			// JobSelection2
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mInstancesListBox);
			this.Name = "JobSelection2";
			this.Size = new System.Drawing.Size(700, 360);
			this.Load += new System.EventHandler(this.JobSelection2_Load);
			this.PageEnter += new Microsoft.Windows.Forms.Navigation.PageEventHandler(this.JobSelection2_PageEnter);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Lists each folder under "&lt;store_location&gt;\Gartelix" that holds a
		/// DataClad.ProcessingRules.mda file. The folder name becomes the job name. Any exception
		/// is logged, and the list stays as far as it got.
		/// </summary>
		private void LoadInstances()
		{
			// These two lines run before the try, so a Tag that is not a Hashtable reaches the
			// caller instead of being logged. A missing "store_location" gives a null that
			// Path.Combine rejects inside the try, which leaves an empty, logged list.
			Hashtable appData = (Hashtable)Frame.Tag;
			string dest = (string) appData["store_location"];

			try
			{
				// Clearing first keeps a second page entry from adding the same jobs twice.
				mInstancesListBox.Items.Clear();
				// For example, a store location of "E:\Backups" is searched as
				// "E:\Backups\Gartelix".
				dest = Path.Combine(dest, "Gartelix");
				// A missing folder leaves the list empty and logs nothing; only an existing folder
				// with no subfolders logs "No provider instances found".
				if(Directory.Exists(dest))
				{
					string [] providerDirs = Directory.GetDirectories(dest);
					if (providerDirs.Length > 0)
					{
						foreach (string providerDir in providerDirs)
						{
							string pathtomda = string.Format("{0}\\DataClad.ProcessingRules.mda", providerDir);
							// Subfolders without the rules file are skipped, so a folder "PC1"
							// holding the file gives one entry "PC1" and an empty sibling gives
							// none.
							if (File.Exists(pathtomda))
							{
								DirectoryInfo providerDirInfo = new DirectoryInfo(providerDir);
								string providerInstanceName = providerDirInfo.Name;
								// GoNextPage reads only Name, so the id and the null settings
								// given here are not passed on.
								JobListItem item = new JobListItem(providerInstanceName, Guid.Empty.ToString(), null);
								mInstancesListBox.Items.Add(item);
							}
						}
					}
					else
						DBG.INFO("No provider instances found");
				}
			}
			catch(Exception ex)
			{
				DBG.ERROR(ex.ToString());
			}
		}

		private void JobSelection2_Load(object sender, System.EventArgs e)
		{

		}

		public override bool CanEnter(ViewState viewState)
		{
			return base.CanEnter(viewState);
		}

		public override bool GoNextPage()
		{
            // With nothing selected the page refuses to advance and stays put.
            if (mInstancesListBox.SelectedIndex == -1)
                return false;

            Hashtable appData = (Hashtable)Frame.Tag;
            JobListItem item = (JobListItem)mInstancesListBox.SelectedItem;
            appData["job_name"] = item.Name;
            Go(typeof(RebuildManifest));
            return true;
		}

		/// <summary>
		/// The scan runs on PageEnter, not on Load, so returning to this page picks up folders
		/// added since the last visit.
		/// </summary>
		private void JobSelection2_PageEnter(object sender, Microsoft.Windows.Forms.Navigation.PageEventArgs e)
		{
			LoadInstances();
		}

		
	}
}
