/*
 * Wizard page that lists the backup jobs described by the *.xml files in the "instances" folder
 * under the install directory. The constructor fills the list. CanEnter blocks navigation to this
 * page when the list is empty. On Next, the selected job's provider is built once per instance ID
 * and cached in the shared Frame.Tag Hashtable. The chosen provider is then stored under
 * "provider" before moving to RestoreSelection3. A provider is built from the registered provider
 * named by the job's Instance/Name setting, configured with the job's ProviderSettings section.
 */
using System;
using Microsoft.Windows.Forms.Navigation;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Tanagra.Utility;
using Tanagra.DataClad;
using Tanagra.DataClad.Providers;
using XMLSettings;

namespace Restore2
{
	public class JobSelection : Microsoft.Windows.Forms.Navigation.Page
	{
		/// <summary>
		/// Holds instances of the nested JobListItem class, which display by name.
		/// </summary>
		private System.Windows.Forms.ListBox mInstancesListBox;

		

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public JobSelection()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Loading here means the item count is already known when the navigation framework
			// calls CanEnter on this instance.
			LoadInstances();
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
			this.label2.Text = "If you don\'t see the Backup Job you\'re looking for, hit the Back button and select" +
				" \"Restore files by specifying location...\"";
			// 
			// JobSelection
			// 
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mInstancesListBox);
			this.Name = "JobSelection";
			this.Size = new System.Drawing.Size(700, 360);
			this.Load += new System.EventHandler(this.JobSelection_Load);
			this.PageEnter += new Microsoft.Windows.Forms.Navigation.PageEventHandler(this.JobSelection_PageEnter);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Inside this class, the name JobListItem resolves to this nested class rather than
		/// Restore2.JobListItem. The casts in GoNextPage and CreateProvider therefore use this
		/// type.
		/// </summary>
		private class JobListItem
		{
			private string mName;
			private string mInstanceId;
			private XMLSettings.Settings mSettings;

			public string Name
			{
				get { return mName; }
				set { mName = value; }
			}
			public string InstanceId
			{
				get { return mInstanceId; }
				set { mInstanceId = value; }
			}
			public XMLSettings.Settings InstanceSettings
			{
				get { return mSettings; }
				set { mSettings = value; }
			}

			public JobListItem()
			{
			}

			public JobListItem(string name, string instanceId, XMLSettings.Settings settings)
			{
				mName = name;
				mInstanceId = instanceId;
				mSettings = settings;
			}

			public override string ToString()
			{
				return mName;
			}
		}

		
		/// <summary>
		/// Clears the list first, then adds one item per XML file. A file that fails to load is
		/// logged and skipped, so three files with an unreadable second one still yield two
		/// entries. A failure outside the loop, such as a missing instances folder, is logged and
		/// leaves the list empty.
		/// </summary>
		private void LoadInstances()
		{
			try
			{
				mInstancesListBox.Items.Clear();

				string instancesDir = Path.Combine(ConfigManager.Instance.InstallDir, "instances");
				string[] configFiles = Directory.GetFiles(instancesDir, "*.xml");
				if (configFiles.Length > 0)
				{
					foreach (string cfg in configFiles)
					{
						try
						{
							LoadInstance(cfg);
						}
						catch (Exception e)
						{
							DBG.ERROR(e.ToString());
						}
					}
				}
				else
				{
					DBG.INFO("No provider instances found");
				}
			}
			catch (Exception e)
			{
				DBG.ERROR(e.ToString());
			}
		}

		private void LoadInstance(string instanceFile)
		{
			XMLSettings.Settings cfg = new XMLSettings.Settings("Controller", instanceFile);
			DBG.INFO("Found Instance: " + cfg.GetSettingStr("Instance", "User Name", "<unknown>"));

			// A file without an ID is known by its path, so each such job keeps its own provider
			// cache key.
			string id = cfg.GetSettingStr("Instance", "ID", instanceFile);
			// Jobs without a User Name setting are listed as "<unknown>". Several such jobs are
			// told apart only by their ID.
			string name = cfg.GetSettingStr("Instance", "User Name", "<unknown>");
			JobListItem item = new JobListItem(name, id, cfg);

			mInstancesListBox.Items.Add(item);
		}

		private void SelectStoreForm_Load(object sender, System.EventArgs e)
		{
			LoadInstances();

			if (mInstancesListBox.Items.Count==0)
			{
				MessageBox.Show(this, "No configured backup jobs were found.", "No Backup Jobs Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
			}
			else
				mInstancesListBox.SelectedIndex = 0;
		}

		/// <summary>
		/// Returns null when the item has no settings. Otherwise it finds the "Backup" provider
		/// registered under the job's Instance/Name in the providers config path, loads it, and
		/// passes it a Hashtable built from the ProviderSettings section.
		/// </summary>
		private IBackupProvider CreateProvider(JobListItem item)
		{
			IProvider prov = null;

			XMLSettings.Settings cfg = item.InstanceSettings;
			if (cfg != null)
			{
				RegisteredProvider rp = RegisteredProvider.GetRegisteredProvider(ConfigManager.Instance.PathToConfig("providers"), cfg.GetSettingStr("Instance", "Name", null), "Backup");
				prov = RegisteredProvider.LoadProvider(ConfigManager.Instance.PathToConfig("providers"), rp);

				Hashtable settings = new Hashtable();
				string[,] settingsData = cfg.GetSettingAll("ProviderSettings");
				if (settingsData!=null)
				{
					// Each row is a pair: column 0 is the key and column 1 is the value. If a key
					// repeats, the later row's value wins.
					for (int i=0; i<settingsData.GetLength(0); i++)
					{
						settings[settingsData[i,0]] = settingsData[i,1];
					}
				}
				// Set after the copy loop so that it overrides any proxy_filecopy value from the
				// job's file.
				settings["proxy_filecopy"] = false;
				prov.Config(settings);
			}

			return (IBackupProvider)prov;
		}

		
		private void JobSelection_Load(object sender, System.EventArgs e)
		{
			
		}

		public override bool CanEnter(Microsoft.Windows.Forms.Navigation.ViewState viewState)
		{
			if (mInstancesListBox.Items.Count == 0)
			{
				MessageBox.Show(this.Parent, "No Backup Jobs were found on this computer.", "No Backup Jobs Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			
			return base.CanEnter(viewState);
		}
		
		/// <summary>
		/// Without a selection, the page stays put.
		/// </summary>
		public override bool GoNextPage()
		{
			if (mInstancesListBox.SelectedIndex == -1)
				return false;

			Hashtable h = (Hashtable)Frame.Tag;

			JobListItem item = (JobListItem)mInstancesListBox.SelectedItem;

			// Instance IDs double as cache keys in the shared table. Returning to this page and
			// choosing the same job reuses the provider already built rather than loading it
			// again.
			if (!h.ContainsKey(item.InstanceId))
				h[item.InstanceId] = CreateProvider(item);
			h["provider"] = h[item.InstanceId];

			Go(typeof(RestoreSelection3));
			return true;
		}


		private void JobSelection_PageEnter(object sender, Microsoft.Windows.Forms.Navigation.PageEventArgs e)
		{
			
		}

	}
}
