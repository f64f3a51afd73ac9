using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using Microsoft.Windows.Forms.Navigation;
using System.IO;
using XMLSettings;
using Tanagra.DataClad;
using Tanagra.DataClad.Providers;
using Tanagra.Utility;

namespace Restore2
{
	/// <summary>
	/// Summary description for RebuildManifest.
	/// </summary>
	public class RebuildManifest : Microsoft.Windows.Forms.Navigation.Page
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label mStatusLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button mRebuildButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RebuildManifest()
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
			this.mStatusLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.mRebuildButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(80, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(464, 64);
			this.label1.TabIndex = 0;
			this.label1.Text = "Rebuilding Index";
			// 
			// mStatusLabel
			// 
			this.mStatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mStatusLabel.Location = new System.Drawing.Point(80, 232);
			this.mStatusLabel.Name = "mStatusLabel";
			this.mStatusLabel.Size = new System.Drawing.Size(592, 56);
			this.mStatusLabel.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(80, 104);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(456, 48);
			this.label2.TabIndex = 4;
			this.label2.Text = "Gartelix needs to rebuild your index in order to restore files.  This process could " +
				"take a long time.  Please click the \"Rebuild\" button to begin.";
			// 
			// mRebuildButton
			// 
			this.mRebuildButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.mRebuildButton.Location = new System.Drawing.Point(80, 184);
			this.mRebuildButton.Name = "mRebuildButton";
			this.mRebuildButton.TabIndex = 5;
			this.mRebuildButton.Text = "Rebuild";
			this.mRebuildButton.Click += new System.EventHandler(this.mRebuildButton_Click);
			// 
			// RebuildManifest
			// 
			this.Controls.Add(this.mRebuildButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.mStatusLabel);
			this.Controls.Add(this.label1);
			this.Name = "RebuildManifest";
			this.Size = new System.Drawing.Size(760, 430);
			this.ResumeLayout(false);

		}
		#endregion
		
		public override bool GoNextPage()
		{
			// Without a rebuilt store there is nothing to list.
			if (((Hashtable)Frame.Tag)["provider"] == null)
				return false;
			Go(typeof(RestoreSelection3));
			return true;

		}

		/// <summary>
		/// The rebuild runs on the UI thread, so the page does not respond until it returns; the
		/// wait text is painted before it starts.
		/// </summary>
		private void mRebuildButton_Click(object sender, System.EventArgs e)
		{
			mStatusLabel.Text = "Starting rebuild index, please wait...";
			mStatusLabel.Refresh();

			if (DoRebuildManifest())
				mStatusLabel.Text = "Rebuild index completed. Press 'Next' to continue.";
			else
				mStatusLabel.Text = "Rebuild index failed. Check the backup location and try again.";
		}

		/// <summary>
		/// Builds the provider for the chosen store and connects it. On success it stores the
		/// provider in appData["provider"] and returns true. Any exception returns false and
		/// removes "provider", so Next does not go on with an earlier store.
		/// </summary>
		private bool DoRebuildManifest()
		{
			Hashtable appData = (Hashtable)Frame.Tag;

			try
			{
				IBackupProvider provider = CreateProvider();
				provider.Connect();
				appData["provider"] = provider;
				return true;
			}
			catch(Exception e)
			{
				DBG.ERROR(e.ToString());
				appData.Remove("provider");
				return false;
			}
		}

		/// <summary>
		/// Chooses the provider by appData["store_type"]. Any other value returns null.
		/// </summary>
		private IBackupProvider CreateProvider()
		{
			Hashtable appData = (Hashtable)Frame.Tag;
			IBackupProvider provider = null;
			string store_type = (string)appData["store_type"];
			switch(store_type)
			{
				case "Tanagra.HardDisk":
					provider = CreateHardDiskProvider();
					break;

				case "Tanagra.FileCopy":
					provider = CreateNetworkProvider();
					break;
			
				default:
					break;
			}
			return provider;
		}

		private IBackupProvider CreateHardDiskProvider()
		{
			Hashtable appData = (Hashtable)Frame.Tag;
			// This new upper-case GUID is written as both ProviderSettings/InstanceID and
			// Instance/ID, so the two match.
			string id = Guid.NewGuid().ToString().ToUpper();
			// GetTempFileName creates an empty file, and that file backs these throwaway "restore"
			// settings.
			string path = Path.GetTempFileName();

			Settings s = new Settings("restore", path);

			s.SaveSettingStr("ProviderSettings", "dest", (string) appData["store_location"]);
			s.SaveSettingStr("ProviderSettings", "InstanceID", id);
			s.SaveSettingStr("ProviderSettings", "UserLocalApplicationData", System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			s.SaveSettingStr("ProviderSettings", "EnvUserName", System.Environment.UserName);
			// The job name picked on JobSelection2 is used as the usermachine value.
			s.SaveSettingStr("ProviderSettings", "usermachine", (string) appData["job_name"]);
						
			s.SaveSettingStr("Instance", "Name", "Tanagra.HardDisk");
			s.SaveSettingStr("Instance", "User Name", "Restore Temp");
			s.SaveSettingStr("Instance", "ID", id);

			return CreateProvider(s);
		}
		
		private IBackupProvider CreateNetworkProvider()
		{
			Hashtable appData = (Hashtable)Frame.Tag;
			string id = Guid.NewGuid().ToString().ToUpper();
			string path = Path.GetTempFileName();
			string fromdest = (string) appData["store_location"];
			
			Settings s = new Settings("restore", path);

			// The share root is the part before the last "Gartelix" folder. For example,
			// "\\srv\share\Gartelix\PC1" gives "\\srv\share". If that folder is missing, lastIdx
			// is -1 and Substring throws.
			int lastIdx = fromdest.LastIndexOf(Path.DirectorySeparatorChar + "Gartelix");
			string shareDest = fromdest.Substring(0, lastIdx);
			s.SaveSettingStr("ProviderSettings", "dest", shareDest);
			s.SaveSettingStr("ProviderSettings", "InstanceID", id);
			s.SaveSettingStr("ProviderSettings", "UserLocalApplicationData", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			s.SaveSettingStr("ProviderSettings", "EnvUserName", Environment.UserName);
			// The last path segment is the job name. For "\\srv\share\Gartelix\PC1" that gives
			// "PC1".
			s.SaveSettingStr("ProviderSettings", "usermachine", fromdest.Substring(fromdest.LastIndexOf(Path.DirectorySeparatorChar) + 1));
						
			s.SaveSettingStr("Instance", "Name", "Tanagra.FileCopy");
			s.SaveSettingStr("Instance", "User Name", "Restore Temp");
			s.SaveSettingStr("Instance", "ID", id);

			return CreateProvider(s);
		}

		/// <summary>
		/// Loads the registered backup provider named by Instance/Name. It passes every
		/// ProviderSettings pair to Config, then records a JobListItem for later pages.
		/// </summary>
		private IBackupProvider CreateProvider(Settings s)
		{
			IProvider provider = null;
			if (s != null)
			{
				RegisteredProvider rp = RegisteredProvider.GetRegisteredProvider(ConfigManager.Instance.PathToConfig("providers"), s.GetSettingStr("Instance", "Name", null), "Backup");
				provider = RegisteredProvider.LoadProvider(ConfigManager.Instance.PathToConfig("providers"), rp);

				Hashtable kvp = new Hashtable();
				string[,] set = s.GetSettingAll("ProviderSettings");
				if (set != null)
				{
					// GetSettingAll returns rows of [key, value]. When a key repeats, the later
					// value wins.
					for(int i = 0; i < set.GetLength(0) ; i++)
						kvp[set[i,0]] = set[i,1];
				}
				provider.Config(kvp);

				Hashtable appData = (Hashtable)Frame.Tag;
				JobListItem ji = new JobListItem((string)kvp["usermachine"], (string)kvp["InstanceID"], s);

				appData["joblistitem"] =  ji;
			}

			return (IBackupProvider)provider;
			
		}

	}
}
