/*
 * Wizard page that lets the user pick backed-up file versions and restore them. On load it
 * registers a named-pipe remoting channel, builds the file-type combo and fills the job combo.
 * Choosing a job loads that job's include rules into a checkable quick-pick tree, takes a provider
 * from the mProviders cache or creates one, and starts a search. A search runs on a thread-pool
 * thread behind a modal progress window: it enumerates every file version from the provider into
 * mRecoverableFiles only while that cache is empty, then re-filters the cache into the list view.
 * Going next stores the selection, provider and destination in the frame's shared Hashtable,
 * restores with duplicate names made unique, and moves to the completion page.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using DevComponents.DotNetBar;
using Microsoft.Windows;
using Microsoft.Windows.Forms.Navigation;

using Tanagra.Utility;
using Tanagra.BMU;
using Tanagra.BMU.BusinessLogic;
using Tanagra.BMU.Tools;
using Tanagra.DataClad;
using Tanagra.DataClad.Providers;
using Tanagra.DataClad.DataAccess;

namespace Restore2
{
	/// <summary>
	/// Summary description for RestoreSelection3.
	/// </summary>
	public class RestoreSelection3 : Microsoft.Windows.Forms.Navigation.Page
	{
		//Constants
		// Specify rules
		static private string sMyComputerDefaultRuleId = "D3426A11-4DA5-43bd-946B-B66F6907C30A";
		/// <summary>
		/// Rows with this ID are never added to the quick-pick tree; rows with the ID above decide,
		/// through IsBackupMyComputerCheck, whether the quick-pick filter lets every file through.
		/// </summary>
		static private string sMyRecentPicturesRuleId  = "07DE00DA-6918-44F5-9ECA-628A3B3A6F81";
		
		// Local Data
		private Hashtable mProviders = new Hashtable();
		/// <summary>
		/// Provider whose files are cached in mRecoverableFiles. PageEnter compares it with the
		/// frame's provider to decide whether to rescan, and job selection replaces it with the
		/// cached instance from mProviders.
		/// </summary>
		private IBackupProvider mProvider = null;
		/// <summary>
		/// Folder remembered by DoUserSelect; it is kept apart from the restore destination below.
		/// </summary>
		private string mUserSelectedPath = null;
		/// <summary>
		/// Restore destination confirmed in the folder browser. It stays null until the user
		/// presses OK, and GoNextPage uses that null to decide whether to open the browser.
		/// </summary>
		private string mUserSelectedRestorePath = null;
		/// <summary>
		/// Set while Select All changes the selection, so SelectedIndexChanged skips the per-item
		/// tally and the link handler writes the summary once at the end.
		/// </summary>
		private bool mbSelectAll = false;
		/// <summary>
		/// Command built and run by DoRestore; its Notify handler closes the progress window below.
		/// </summary>
		private RestoreCommand mRestoreCommand = null;
		/// <summary>
		/// Modal window shown while mRestoreCommand runs; mRestoreCommand_Notify closes it through
		/// Invoke.
		/// </summary>
		private RestoreProgressWindow mRestoreProgress = null;
		/// <summary>
		/// Written by mRestoreCommand_Notify on the restore thread when the command ends with an
		/// Error event; DoRestore reads it after the progress dialog returns.
		/// </summary>
		private bool mRestoreFailed = false;
        /// <summary>
        /// Progress window for a search; DoSearch passes it to the worker as the IProgressCallback
        /// state.
        /// </summary>
        private ProgressWindow progressWnd = null;
		/// <summary>
		/// Column sorter that is detached while a search fills the list and reattached afterwards.
		/// </summary>
		private ListViewColumnSorter lvwColumnSorter = null;
		/// <summary>
		/// Handler attached to the provider's Notify in GoNextPage. Null means not attached, which
		/// blocks a second subscription and lets PageLeave detach it exactly once.
		/// </summary>
		private ProviderEventHandler mNotifyHandler = null;
		/// <summary>
		/// Non-success ProviderEventArgs collected by provider_Notify; handed to the completion
		/// page as "restore_errors".
		/// </summary>
		private ArrayList mRestoreErrors = new ArrayList();
        /// <summary>
        /// Every enumerated file version for the current provider, each as a
        /// RecoverableFileListItem. A search enumerates only while this is empty, so callers clear
        /// it to force a rescan.
        /// </summary>
        private ArrayList mRecoverableFiles = new ArrayList();
		/// <summary>
		/// File-type combo created in CreateWhatTypeGroup; FilterByFileType reads its selection.
		/// </summary>
		private ComboBox mFileTypeComboBox = null;

		/// <summary>
		/// Processing rules loaded from BackupRules.xml in the constructor; every rule query on
		/// this page reads from it.
		/// </summary>
		private ProcessingRules mRules = null;
		/// <summary>
		/// One folder browser shared by DoSelectFolder and DoUserSelect, so each opens at the last
		/// path it was given.
		/// </summary>
		private FolderBrowserDialog mFolderBrowserDialog = null;
		private XMLSettings.Settings mBackupSettings = null;
		/// <summary>
		/// Paths of checked rules, used as keys only. RefreshSelectedFilter rebuilds it before each
		/// search and CheckPath reads it.
		/// </summary>
		private Hashtable mhtPath = new Hashtable();
		/// <summary>
		/// Extensions of checked child nodes, without the leading dot, rebuilt together with
		/// mhtPath and read by FilterByQuickPickList.
		/// </summary>
		private Hashtable mhtExtension = new Hashtable();

		private PanelEx mLeftPanel;
		private TextBox mFileNameTextBox;
		/// <summary>
		/// Hidden bar holding the "groupType" group; GetRadioGroupValue searches its groups by
		/// name.
		/// </summary>
		private DevComponents.DotNetBar.ExplorerBar explorerBar1;
		private Button mSearchButton;
		/// <summary>
		/// Each item's Tag is a RestoreItem, which selection tallies, filters and GoNextPage read
		/// back.
		/// </summary>
		private System.Windows.Forms.ListView mFileListView;
		private System.Windows.Forms.ColumnHeader mNameColumn;
		private System.Windows.Forms.ColumnHeader mLocationColumn;
		private System.Windows.Forms.ColumnHeader mSizeColumn;
		private System.Windows.Forms.ColumnHeader mLastModifiedColumn;
		private System.Windows.Forms.Panel mButtonPanel;
		private System.Windows.Forms.Label mFileSummary;
		private System.Windows.Forms.LinkLabel mSelectNoneLinkLabel;
		private System.Windows.Forms.LinkLabel mSelectAllLinkLabel;
		/// <summary>
		/// Items are ImageComboItem objects whose Tag is a JobListItem.
		/// </summary>
		private Tanagra.Utility.ImageCombo mJobs;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox mRestoreDestinationGroup;
		private System.Windows.Forms.LinkLabel mThisFolderLink;
		private System.Windows.Forms.RadioButton mUserSelectRadioBtn;
		private System.Windows.Forms.RadioButton mOriginalRadioBtn;
		private System.Windows.Forms.RadioButton mDesktopRadioBtn;
		/// <summary>
		/// Top-level nodes are tagged with their rule row and children with an ExtType;
		/// RefreshSelectedFilter turns the checked ones into mhtPath and mhtExtension.
		/// </summary>
		private System.Windows.Forms.TreeView mQuickPickListTreeView;
        private System.Windows.Forms.Label label3;
        private CheckBox mCheckBoxShowAll;
        private CheckBox mShowDeletedFilesCheckbox;
        private IContainer components;
        /// <summary>
        /// Node the user last toggled by mouse or keyboard. AfterCheck uses it to tell the user's
        /// node apart from the checks it sets in code.
        /// </summary>
        private TreeNode userInvoke = null;
        /// <summary>
        /// True when the selected job's whole-computer rule is enabled; FilterByQuickPickList then
        /// passes every file.
        /// </summary>
        private bool mbBackupMyComputerCheck = false;

		/// <summary>
		/// Image lists and rules are set up here, before Load runs. A failure reading the rules
		/// file is only logged, and the page goes on with whatever mRules holds.
		/// </summary>
		public RestoreSelection3()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Set image list
			mQuickPickListTreeView.ImageList = IconImageHelper.Instance.ImageIconRule();
			mJobs.ImageList = IconImageHelper.Instance.ImageIconProvider();
			mBackupSettings = new XMLSettings.Settings("Backup", ConfigManager.Instance.PathToConfig("config\\BackMeUp.xml"));

			// Load processing rules
			mRules = new ProcessingRules();
			mFolderBrowserDialog = new FolderBrowserDialog();
			lvwColumnSorter = new ListViewColumnSorter();
			try 
			{
				mRules.ReadXml(ConfigManager.Instance.AppDataPath("BackupRules.xml"));
			}
			catch (Exception e) 
			{
				DBG.ERROR(e.ToString());
			}
		}

		/// <summary>
		/// Checks the selection, publishes items, provider and destination into the frame settings,
		/// runs the restore synchronously, and on success navigates to RestoreComplete. Returning
		/// false keeps the wizard on this page.
		/// </summary>
		public override bool GoNextPage() 
		{
			if (mFileListView.SelectedItems.Count == 0)
			{
				MessageBox.Show(Parent, "No items are selected for restore.  Please select the items you want to restore.", "No Items Selected", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}

			// Hashtable shared by the wizard pages through Frame.Tag; this method writes
			// "restore_item_list", "provider", "destination_folder" and "restore_errors", plus one
			// provider under each job's InstanceId.
			Hashtable frameSettings = (Hashtable)Frame.Tag;

			ArrayList restoreItems = new ArrayList();

			foreach (ListViewItem item in mFileListView.SelectedItems)
			{
				RestoreItem restoreItem = (RestoreItem)item.Tag;
				restoreItems.Add(restoreItem);
			}

			// Typed array that DoRestore casts back to RestoreItem[].
			frameSettings["restore_item_list"] = (RestoreItem[])restoreItems.ToArray((typeof(RestoreItem)));

			ImageComboItem item1 = (ImageComboItem)mJobs.SelectedItem;
			JobListItem selectedJob = (JobListItem)item1.Tag;
			// Providers are also cached in the frame settings under the job's InstanceId, apart
			// from this page's own mProviders cache, so later pages see the same instance.
			if (!frameSettings.ContainsKey(selectedJob.InstanceId))
				frameSettings[selectedJob.InstanceId] = CreateProvider(selectedJob);
			frameSettings["provider"] = frameSettings[selectedJob.InstanceId]; 

			if (frameSettings["provider"] != null)
			{
				IBackupProvider provider = (IBackupProvider)frameSettings["provider"];
				// Subscribe only once per visit; PageLeave removes the handler and resets the
				// field.
				if (mNotifyHandler == null)
				{
					mNotifyHandler = new ProviderEventHandler(provider_Notify);
					provider.Notify += mNotifyHandler;
				}
			}

			// See what the destination combobox states.  If to the desktop, then create a destination
			// directory and set application to restore to that instead of original.
			if (mDesktopRadioBtn.Checked)
			{
				// If "Restored Items" exists, the loop tries "Restored Items.1", then ".2" and so
				// on. Each candidate is built from the base path, so the suffixes never stack up.
				int nIndex = 0;
				string sFileExt = string.Empty;
				string desktopPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
															"Restored Items");
				string destinationPath = desktopPath;
					
				// See if it exist if so create a unique folder name
				while (Directory.Exists(desktopPath))
				{
					nIndex++;
					sFileExt = "." + nIndex.ToString();
					desktopPath = destinationPath + sFileExt;
				}

				try
				{					
					// Create a new folder on windows desktop
					DirectoryInfo di = new DirectoryInfo(desktopPath);
					// A failure creating the folder or setting its System attribute shows the
					// message below and keeps the wizard on this page.
					di.Create();

					// Make it a system folder
					di.Attributes |= FileAttributes.System;
				}
				catch (Exception)
				{
					MessageBox.Show(Parent,
						string.Format("Unable to create a restore folder at: {0}.  Please check that youhave permission to create files and that there's sufficient space available.", desktopPath),
						"Failed to Create Restore Folder",
						MessageBoxButtons.OK, MessageBoxIcon.Stop);
					
					return false;
				}

				// The unique desktop folder becomes the destination; DoRestore puts it in front of
				// every restored path.
				frameSettings["destination_folder"] = desktopPath;
			}
			else 
			{
				// An empty destination means the original locations; DoRestore tests for the empty
				// string to decide whether to rewrite paths.
				if(this.mOriginalRadioBtn.Checked)
					frameSettings["destination_folder"] = string.Empty;
				else
				{
					// With no folder chosen yet the browser is opened; dismissing it keeps the
					// wizard on this page.
					if (mUserSelectedRestorePath == null)
						DoSelectFolder();
					// Still null means the browser was cancelled, so the page stays put.
					if (mUserSelectedRestorePath == null)
						return false;
					frameSettings["destination_folder"] = mUserSelectedRestorePath;
				}
			}


			// Cleared before the run so that only this restore's failures reach the completion
			// page.
			mRestoreErrors.Clear();

			// DoRestore blocks until the restore progress dialog closes.
			if (DoRestore())        
			{
				frameSettings["restore_errors"] = mRestoreErrors;
				Go(typeof(RestoreComplete));
			}
			else
			{
				return false;
			}

			return true;
		}

		/// <summary>
		///The Dispose method is called to free resources allocated by the control after
		///use, instead of waiting for garbage collection.
		///</summary>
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

		/// <summary>
		/// Designer layout: search criteria, quick-pick tree and destination radios on the left
		/// panel; job combo, file list and selection summary on the right. Events are wired to the
		/// handlers below.
		/// </summary>
		private void InitializeComponent()
		{
            this.mLeftPanel = new DevComponents.DotNetBar.PanelEx();
            this.mCheckBoxShowAll = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.mQuickPickListTreeView = new System.Windows.Forms.TreeView();
            this.mRestoreDestinationGroup = new System.Windows.Forms.GroupBox();
            this.mThisFolderLink = new System.Windows.Forms.LinkLabel();
            this.mUserSelectRadioBtn = new System.Windows.Forms.RadioButton();
            this.mOriginalRadioBtn = new System.Windows.Forms.RadioButton();
            this.mDesktopRadioBtn = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.mFileNameTextBox = new System.Windows.Forms.TextBox();
            this.mSearchButton = new System.Windows.Forms.Button();
            this.explorerBar1 = new DevComponents.DotNetBar.ExplorerBar();
            this.label4 = new System.Windows.Forms.Label();
            this.mJobs = new Tanagra.Utility.ImageCombo();
            this.mFileListView = new System.Windows.Forms.ListView();
            this.mNameColumn = new System.Windows.Forms.ColumnHeader();
            this.mLocationColumn = new System.Windows.Forms.ColumnHeader();
            this.mSizeColumn = new System.Windows.Forms.ColumnHeader();
            this.mLastModifiedColumn = new System.Windows.Forms.ColumnHeader();
            this.mButtonPanel = new System.Windows.Forms.Panel();
            this.mSelectNoneLinkLabel = new System.Windows.Forms.LinkLabel();
            this.mSelectAllLinkLabel = new System.Windows.Forms.LinkLabel();
            this.label5 = new System.Windows.Forms.Label();
            this.mFileSummary = new System.Windows.Forms.Label();
            this.mShowDeletedFilesCheckbox = new System.Windows.Forms.CheckBox();
            this.mLeftPanel.SuspendLayout();
            this.mRestoreDestinationGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.explorerBar1)).BeginInit();
            this.mButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mLeftPanel
            // 
            this.mLeftPanel.Controls.Add(this.mCheckBoxShowAll);
            this.mLeftPanel.Controls.Add(this.label3);
            this.mLeftPanel.Controls.Add(this.mQuickPickListTreeView);
            this.mLeftPanel.Controls.Add(this.mRestoreDestinationGroup);
            this.mLeftPanel.Controls.Add(this.label1);
            this.mLeftPanel.Controls.Add(this.label2);
            this.mLeftPanel.Controls.Add(this.mFileNameTextBox);
            this.mLeftPanel.Controls.Add(this.mSearchButton);
            this.mLeftPanel.Controls.Add(this.explorerBar1);
            this.mLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.mLeftPanel.Location = new System.Drawing.Point(0, 0);
            this.mLeftPanel.Name = "mLeftPanel";
            this.mLeftPanel.Size = new System.Drawing.Size(200, 430);
            this.mLeftPanel.Style.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(144)))), ((int)(((byte)(118)))), ((int)(((byte)(184)))));
            this.mLeftPanel.Style.BackColor2.Color = System.Drawing.Color.White;
            this.mLeftPanel.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.mLeftPanel.Style.BorderColor.Color = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(157)))), ((int)(((byte)(185)))));
            this.mLeftPanel.Style.GradientAngle = 90;
            this.mLeftPanel.TabIndex = 3;
            // 
            // mCheckBoxShowAll
            // 
            this.mCheckBoxShowAll.BackColor = System.Drawing.Color.Transparent;
            this.mCheckBoxShowAll.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.mCheckBoxShowAll.Location = new System.Drawing.Point(120, 96);
            this.mCheckBoxShowAll.Name = "mCheckBoxShowAll";
            this.mCheckBoxShowAll.Size = new System.Drawing.Size(72, 16);
            this.mCheckBoxShowAll.TabIndex = 28;
            this.mCheckBoxShowAll.Text = "Show All";
            this.mCheckBoxShowAll.Click += new System.EventHandler(this.mCheckBoxShowAll_Click);
            this.mCheckBoxShowAll.CheckedChanged += new System.EventHandler(this.mCheckBoxShowAll_CheckedChanged);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label3.Location = new System.Drawing.Point(8, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 16);
            this.label3.TabIndex = 27;
            this.label3.Text = "Restore Items:";
            // 
            // mQuickPickListTreeView
            // 
            this.mQuickPickListTreeView.CheckBoxes = true;
            this.mQuickPickListTreeView.ImageIndex = -1;
            this.mQuickPickListTreeView.Location = new System.Drawing.Point(8, 112);
            this.mQuickPickListTreeView.Name = "mQuickPickListTreeView";
            this.mQuickPickListTreeView.SelectedImageIndex = -1;
            this.mQuickPickListTreeView.Size = new System.Drawing.Size(184, 144);
            this.mQuickPickListTreeView.TabIndex = 26;
            this.mQuickPickListTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.mQuickPickListTreeView_AfterCheck);
            // 
            // mRestoreDestinationGroup
            // 
            this.mRestoreDestinationGroup.BackColor = System.Drawing.Color.Transparent;
            this.mRestoreDestinationGroup.Controls.Add(this.mThisFolderLink);
            this.mRestoreDestinationGroup.Controls.Add(this.mUserSelectRadioBtn);
            this.mRestoreDestinationGroup.Controls.Add(this.mOriginalRadioBtn);
            this.mRestoreDestinationGroup.Controls.Add(this.mDesktopRadioBtn);
            this.mRestoreDestinationGroup.Location = new System.Drawing.Point(8, 320);
            this.mRestoreDestinationGroup.Name = "mRestoreDestinationGroup";
            this.mRestoreDestinationGroup.Size = new System.Drawing.Size(184, 104);
            this.mRestoreDestinationGroup.TabIndex = 25;
            this.mRestoreDestinationGroup.TabStop = false;
            this.mRestoreDestinationGroup.Text = "Restore files to";
            // 
            // mThisFolderLink
            // 
            this.mThisFolderLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mThisFolderLink.Location = new System.Drawing.Point(34, 81);
            this.mThisFolderLink.Name = "mThisFolderLink";
            this.mThisFolderLink.Size = new System.Drawing.Size(137, 23);
            this.mThisFolderLink.TabIndex = 3;
            this.mThisFolderLink.TabStop = true;
            this.mThisFolderLink.Text = "Click here to select folder";
            this.mThisFolderLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mThisFolderLink_LinkClicked);
            // 
            // mUserSelectRadioBtn
            // 
            this.mUserSelectRadioBtn.Location = new System.Drawing.Point(16, 59);
            this.mUserSelectRadioBtn.Name = "mUserSelectRadioBtn";
            this.mUserSelectRadioBtn.Size = new System.Drawing.Size(159, 24);
            this.mUserSelectRadioBtn.TabIndex = 2;
            this.mUserSelectRadioBtn.Text = "a folder I specify:";
            this.mUserSelectRadioBtn.Click += new System.EventHandler(this.mUserSelectRadioBtn_Click);
            // 
            // mOriginalRadioBtn
            // 
            this.mOriginalRadioBtn.Location = new System.Drawing.Point(16, 38);
            this.mOriginalRadioBtn.Name = "mOriginalRadioBtn";
            this.mOriginalRadioBtn.Size = new System.Drawing.Size(159, 24);
            this.mOriginalRadioBtn.TabIndex = 1;
            this.mOriginalRadioBtn.Text = "their original location";
            // 
            // mDesktopRadioBtn
            // 
            this.mDesktopRadioBtn.Checked = true;
            this.mDesktopRadioBtn.Location = new System.Drawing.Point(16, 17);
            this.mDesktopRadioBtn.Name = "mDesktopRadioBtn";
            this.mDesktopRadioBtn.Size = new System.Drawing.Size(159, 24);
            this.mDesktopRadioBtn.TabIndex = 0;
            this.mDesktopRadioBtn.TabStop = true;
            this.mDesktopRadioBtn.Text = "new folder on my desktop";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(184, 32);
            this.label1.TabIndex = 21;
            this.label1.Text = "Select files to restore using any or all of the criteria below.";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(117, 16);
            this.label2.TabIndex = 23;
            this.label2.Text = "All or part of file name:";
            // 
            // mFileNameTextBox
            // 
            this.mFileNameTextBox.Location = new System.Drawing.Point(8, 64);
            this.mFileNameTextBox.Name = "mFileNameTextBox";
            this.mFileNameTextBox.Size = new System.Drawing.Size(184, 20);
            this.mFileNameTextBox.TabIndex = 4;
            this.mFileNameTextBox.Text = "";
            this.mFileNameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.mFileNameTextBox_KeyPress);
            // 
            // mSearchButton
            // 
            this.mSearchButton.BackColor = System.Drawing.SystemColors.Control;
            this.mSearchButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.mSearchButton.Location = new System.Drawing.Point(112, 288);
            this.mSearchButton.Name = "mSearchButton";
            this.mSearchButton.TabIndex = 5;
            this.mSearchButton.Text = "Search";
            this.mSearchButton.Click += new System.EventHandler(this.mSearchButton_Click);
            // 
            // explorerBar1
            // 
            this.explorerBar1.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.explorerBar1.BackColor = System.Drawing.SystemColors.Control;
            this.explorerBar1.BackgroundStyle.BackColor1.Color = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(176)))), ((int)(((byte)(214)))));
            this.explorerBar1.BackgroundStyle.BackColor2.Color = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(232)))), ((int)(((byte)(233)))));
            this.explorerBar1.BackgroundStyle.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.explorerBar1.BackgroundStyle.BorderColor.Color = System.Drawing.Color.Gainsboro;
            this.explorerBar1.BackgroundStyle.BorderWidth = 2;
            this.explorerBar1.BackgroundStyle.GradientAngle = 90;
            this.explorerBar1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
            this.explorerBar1.GroupImages = null;
            this.explorerBar1.Images = null;
            this.explorerBar1.Location = new System.Drawing.Point(8, 272);
            this.explorerBar1.Name = "explorerBar1";
            this.explorerBar1.Size = new System.Drawing.Size(182, 40);
            this.explorerBar1.StockStyle = DevComponents.DotNetBar.eExplorerBarStockStyle.Custom;
            this.explorerBar1.TabIndex = 0;
            this.explorerBar1.Text = "explorerBar1";
            this.explorerBar1.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Location = new System.Drawing.Point(208, 12);
            this.label4.Name = "label4";
            this.label4.TabIndex = 24;
            this.label4.Text = "Restore files from:";
            // 
            // mJobs
            // 
            this.mJobs.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mJobs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mJobs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mJobs.ForeColor = System.Drawing.Color.RoyalBlue;
            this.mJobs.ImageList = null;
            this.mJobs.Location = new System.Drawing.Point(312, 7);
            this.mJobs.Name = "mJobs";
            this.mJobs.Size = new System.Drawing.Size(184, 23);
            this.mJobs.TabIndex = 22;
            this.mJobs.SelectedIndexChanged += new System.EventHandler(this.mJobs_SelectedIndexChanged);
            // 
            // mFileListView
            // 
            this.mFileListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mFileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                                this.mNameColumn,
                                                                                                this.mLocationColumn,
                                                                                                this.mSizeColumn,
                                                                                                this.mLastModifiedColumn});
            this.mFileListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mFileListView.FullRowSelect = true;
            this.mFileListView.HideSelection = false;
            this.mFileListView.Location = new System.Drawing.Point(200, 40);
            this.mFileListView.Name = "mFileListView";
            this.mFileListView.Size = new System.Drawing.Size(544, 326);
            this.mFileListView.TabIndex = 14;
            this.mFileListView.View = System.Windows.Forms.View.Details;
            this.mFileListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.mFileListView_ColumnClick);
            this.mFileListView.SelectedIndexChanged += new System.EventHandler(this.mFileListView_SelectedIndexChanged);
            // 
            // mNameColumn
            // 
            this.mNameColumn.Text = "Name";
            this.mNameColumn.Width = 156;
            // 
            // mLocationColumn
            // 
            this.mLocationColumn.Text = "Location";
            this.mLocationColumn.Width = 220;
            // 
            // mSizeColumn
            // 
            this.mSizeColumn.Text = "Size";
            this.mSizeColumn.Width = 72;
            // 
            // mLastModifiedColumn
            // 
            this.mLastModifiedColumn.Text = "Last Modified";
            this.mLastModifiedColumn.Width = 116;
            // 
            // mButtonPanel
            // 
            this.mButtonPanel.BackColor = System.Drawing.Color.White;
            this.mButtonPanel.Controls.Add(this.mSelectNoneLinkLabel);
            this.mButtonPanel.Controls.Add(this.mSelectAllLinkLabel);
            this.mButtonPanel.Controls.Add(this.label5);
            this.mButtonPanel.Controls.Add(this.mFileSummary);
            this.mButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.mButtonPanel.Location = new System.Drawing.Point(200, 366);
            this.mButtonPanel.Name = "mButtonPanel";
            this.mButtonPanel.Size = new System.Drawing.Size(560, 64);
            this.mButtonPanel.TabIndex = 15;
            // 
            // mSelectNoneLinkLabel
            // 
            this.mSelectNoneLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mSelectNoneLinkLabel.Location = new System.Drawing.Point(184, 16);
            this.mSelectNoneLinkLabel.Name = "mSelectNoneLinkLabel";
            this.mSelectNoneLinkLabel.Size = new System.Drawing.Size(80, 23);
            this.mSelectNoneLinkLabel.TabIndex = 3;
            this.mSelectNoneLinkLabel.TabStop = true;
            this.mSelectNoneLinkLabel.Text = "Select None";
            this.mSelectNoneLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mSelectNoneLinkLabel_LinkClicked);
            // 
            // mSelectAllLinkLabel
            // 
            this.mSelectAllLinkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mSelectAllLinkLabel.Location = new System.Drawing.Point(288, 16);
            this.mSelectAllLinkLabel.Name = "mSelectAllLinkLabel";
            this.mSelectAllLinkLabel.Size = new System.Drawing.Size(72, 23);
            this.mSelectAllLinkLabel.TabIndex = 2;
            this.mSelectAllLinkLabel.TabStop = true;
            this.mSelectAllLinkLabel.Text = "Select All";
            this.mSelectAllLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mSelectAllLinkLabel_LinkClicked);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(16, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 17);
            this.label5.TabIndex = 1;
            this.label5.Text = "Total:";
            // 
            // mFileSummary
            // 
            this.mFileSummary.AutoSize = true;
            this.mFileSummary.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mFileSummary.Location = new System.Drawing.Point(54, 16);
            this.mFileSummary.Name = "mFileSummary";
            this.mFileSummary.Size = new System.Drawing.Size(69, 17);
            this.mFileSummary.TabIndex = 1;
            this.mFileSummary.Text = "0 files (0 KB)";
            // 
            // mShowDeletedFilesCheckbox
            // 
            this.mShowDeletedFilesCheckbox.Location = new System.Drawing.Point(624, 9);
            this.mShowDeletedFilesCheckbox.Name = "mShowDeletedFilesCheckbox";
            this.mShowDeletedFilesCheckbox.Size = new System.Drawing.Size(119, 24);
            this.mShowDeletedFilesCheckbox.TabIndex = 25;
            this.mShowDeletedFilesCheckbox.Text = "Show deleted files";
            this.mShowDeletedFilesCheckbox.CheckedChanged += new System.EventHandler(this.mShowDeletedFilesCheckbox_CheckedChanged);
            // 
            // RestoreSelection3
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mShowDeletedFilesCheckbox);
            this.Controls.Add(this.mFileListView);
            this.Controls.Add(this.mButtonPanel);
            this.Controls.Add(this.mLeftPanel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.mJobs);
            this.Name = "RestoreSelection3";
            this.Size = new System.Drawing.Size(760, 430);
            this.Load += new System.EventHandler(this.RestoreSelection_Load);
            this.PageLeave += new Microsoft.Windows.Forms.Navigation.PageEventHandler(this.RestoreSelection_PageLeave);
            this.PageEnter += new Microsoft.Windows.Forms.Navigation.PageEventHandler(this.RestoreSelection_PageEnter);
            this.mLeftPanel.ResumeLayout(false);
            this.mRestoreDestinationGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.explorerBar1)).EndInit();
            this.mButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		/// <summary>
		/// Rescans only when the frame's provider is a different object from the one this page last
		/// searched. Coming back with the same provider keeps the current list and errors.
		/// </summary>
		private void RestoreSelection_PageEnter(object sender, Microsoft.Windows.Forms.Navigation.PageEventArgs e)
		{
			Hashtable frameSettings = (Hashtable)Frame.Tag;

			IBackupProvider provider = (IBackupProvider)frameSettings["provider"];
			if (provider != mProvider)
			{
				mRecoverableFiles.Clear();
				mRestoreErrors.Clear();
				mProvider = provider;

				DoSearch();
			}
		}

		/// <summary>
		/// Shows the progress window modally on the UI thread while DoSearchProc runs on a pool
		/// thread and reports through that window. ShowDialog blocks here until the window is
		/// dismissed.
		/// </summary>
		private void DoSearch()
		{
			progressWnd = new Tanagra.BMU.Tools.ProgressWindow();
            progressWnd.Text = "Gartelix Restore";
			ThreadPool.QueueUserWorkItem(new WaitCallback(DoSearchProc), progressWnd);
			progressWnd.ShowDialog();

			Thread.Sleep(1000);
			progressWnd.Close();            
		}

		/// <summary>
		/// Runs on a pool thread. Control calls are sent to the UI thread with Invoke, and the
		/// filter is refreshed first so mhtPath and mhtExtension match the tree before any item is
		/// tested.
		/// </summary>
		private void DoSearchProc(object status)
		{
			// Refresh selected filter
			this.Invoke(new MethodInvoker(RefreshSelectedFilter));
			
			// The progress window passed by DoSearch is the callback used for text, steps and
			// abort.
			IProgressCallback cb = status as IProgressCallback;
			int i = 0, j = 0;
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Enumeration happens only when the cache is empty; a changed filter or checkbox
				// just rebuilds the view from the cached items.
				if (this.mRecoverableFiles.Count == 0)
				{
					cb.Begin(0, 1);
                    cb.SetText("Retrieving file information...");
					DoRefreshFiles();
				}

				// BeginUpdate is matched by the EndUpdate in the finally block, so the list
				// repaints once even if the loop throws.
				this.Invoke(new MethodInvoker(mFileListView.BeginUpdate));
				this.Invoke(new MethodInvoker(mFileListView.Items.Clear));
				this.Invoke(new MethodInvoker(mFileListView.SelectedItems.Clear));

				// j is the total used for the progress range and text.
				j = mRecoverableFiles.Count;

				cb.Begin(0, j);		
				
				foreach (RecoverableFileListItem x in mRecoverableFiles)
				{
					try
					{
						// The RestoreItem tag carries the FileInstance whose Deleted flag decides
						// whether the item is hidden.
						RestoreItem restoreItem = (RestoreItem)x.item.Tag;

						// Filter out show deleted files
						if (!this.mShowDeletedFilesCheckbox.Checked && restoreItem.Instance.Deleted)
						{

							DBG.VERBOSE("Do not show deleted file: " + restoreItem.Instance.Name);
							continue;
						}
						
						// Filter no rule for uncheck rule in Quick Pick or check show all
                        // The filters read the page's controls, so they run on the UI thread too.
						this.Invoke(new MethodInvoker(delegate {
							// An item is added if it passes both the name text and the quick-pick
							// filters, or, with Show All checked, the name text alone. For
							// example, text "rep" shows "Report.doc" only if its folder or
							// extension belongs to a checked rule, unless Show All is on.
							if (this.MatchFilter(x.item) || (mCheckBoxShowAll.Checked && this.FilterByMatchString(x.item.SubItems[0].Text)))
								mFileListView.Items.Add(x.item); }));


                        // i is incremented after it is formatted, so the text shows the count
                        // before this item: the first item reads "0/j" while StepTo receives 1.
                        cb.SetText(string.Format("Reading files: {0}/{1}", i++, j));
						cb.StepTo(i);

						// Abort stops the loop; items added so far stay in the list.
						if (cb.IsAborting)
						{
							break;
						}
					}
					catch (Exception ex)
					{
						// A failure on one item is logged and the loop goes on with the next.
						DBG.ERROR(ex.ToString());
					}
				}
			}
			catch(Exception ex)
			{
				DBG.ERROR(ex.ToString());
				// The answer only decides whether to return from the catch; either way the method
				// ends and the finally block ends the list update and the progress.
				DialogResult answer = DialogResult.OK;
				this.Invoke(new MethodInvoker(delegate {
                answer = MessageBox.Show(this, "An error occurred while scanning the backup.  Continue scanning?",
                    "Error",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Stop); }));
				// A throw here, on the search thread, would end the program.
				if (answer != DialogResult.OK)
					return;
			}
			finally
			{
				// Runs on every exit path, including abort and error, so the list is never left in
				// update mode.
				this.Invoke(new MethodInvoker(mFileListView.EndUpdate));
				Cursor.Current = Cursors.Default;
				if (cb != null) cb.End();
			}
		}

		/// <summary>
		/// Case-insensitive substring test against the trimmed search text; empty text matches
		/// every name. For example, " Rep " becomes "rep" and matches "MyReport.doc".
		/// </summary>
		private bool FilterByMatchString(string fileName)
		{
			bool bFilterOk = false;
			string strMatchString = mFileNameTextBox.Text.ToLower().Trim();

			if (strMatchString != null && strMatchString.Length > 0) 
			{
				if (fileName.ToLower().IndexOf(strMatchString) != -1)
					bFilterOk = true;
			}
			else
			{
				bFilterOk = true;
			}

			return bFilterOk;
		}
		
		/// <summary>
		/// A file passes if its folder lies under a checked rule path or its extension is among the
		/// checked child extensions. With the whole-computer rule enabled every file passes. An
		/// exception is logged, and any test not yet run counts as a failure.
		/// </summary>
		private bool FilterByQuickPickList(string path, string fileName)
		{
			bool bPathFilterOK = false;
			bool bExtensionFilterOK = false;
			
			try
			{
				
				if (mbBackupMyComputerCheck)//mbBackupMyComputerCheck = true ==> no need to check paths and extensions
				{
					bPathFilterOK = bExtensionFilterOK = true;
				}
				else
				{

					// get extension
					string ext = null;

					// get path						
					string currentPath = Path.GetDirectoryName(path);

					// get extension
					int index = fileName.LastIndexOf(".");
					// index > 0 skips names that start with a dot, so ".profile" has no extension,
					// while "a.tar.gz" gives "gz" with no dot, matching the keys in mhtExtension.
					if (index > 0)
						ext = fileName.Substring(index + 1); 
				
					// filter by extension
					if (ext != null && mhtExtension.Count > 0 && index != -1) // Also add file name does not neeed extension
						bExtensionFilterOK = (mhtExtension.ContainsKey(ext));

					// filter by path
					bPathFilterOK = CheckPath(currentPath);
				}			
				
			}
			catch (Exception e)
			{
				DBG.ERROR(e.ToString());
			}
			finally
			{}

			return bPathFilterOK || bExtensionFilterOK;
		}

		/// <summary>
		/// Scans the checked rule paths and returns true at the first one that PathContainsPath
		/// reports as holding the folder. A null folder or an empty path set gives false.
		/// </summary>
		private bool CheckPath(string path)
		{
			bool bPathCheck = false;
			if (path != null && mhtPath.Count > 0)
			{
				IDictionaryEnumerator enumIhtPath = mhtPath.GetEnumerator();
				while(enumIhtPath.MoveNext()) 
				{
					if (ProcessingRulesHelper.PathContainsPath(enumIhtPath.Key.ToString(), path))
					{
						bPathCheck = true;
						break;
					}
				}
			}
			return bPathCheck;
		}

		/// <summary>
		/// Selected index 0 is the all-types entry that GetFileTypeFromQuickList places first, and
		/// it passes every file. Other entries test each of their sub-paths in turn.
		/// </summary>
		private bool FilterByFileType(string path, string fileName)
		{
			bool bFilterOk = false;
			
			if (mFileTypeComboBox.SelectedIndex > 0)
			{
				// Use File Type for filter.
				FileTypeScanner.FileType item = mFileTypeComboBox.SelectedItem as FileTypeScanner.FileType;				
				foreach (string subPath in item.SubPaths)
				{			
					// "*.*" entries match by a case-insensitive path prefix. Others match by name
					// suffix: "*.doc" becomes ".doc" after Substring(1), so "a.DOC" matches.
					if (item.Extension == "*.*")
					{
						if (path.ToLower().StartsWith(subPath.ToLower()))
						{
							bFilterOk = true;
							break;
						}						
					}
					else
					{
						string itemExtension = item.Extension.Substring(1).ToLower();
												
						if ((itemExtension != null) && (!".*".Equals(itemExtension)) && 
							(fileName.ToLower().EndsWith(itemExtension)))
						{
							bFilterOk = true;
							break;
						}
					}
				}
			}
			else
			{
				// Use All File type
				bFilterOk = true;
			}

			return bFilterOk;
		}

		/// <summary>
		/// Reads the checked radio in "groupSize" and returns true when the file's size falls
		/// outside that choice's range. For example, with chkSmall the range is 0 to 102400 bytes,
		/// so a 200000-byte file returns true. No checked radio, or chkDontRemember, gives false.
		/// </summary>
		private bool FilterByFileSize(FileInstance fi)
		{
			bool bFilterOk = false;

			long fileSize = fi.Length;

			string fileSizeRadioValue = GetRadioGroupValue("groupSize");
			long fromFileSize = 0, toFileSize= 0;
			if (fileSizeRadioValue != null)
			{			
				switch (fileSizeRadioValue)			
				{
					case "chkSmall" ://(less than 100 kb)
						toFileSize = 100 * 1024;
						break;				
					// Range 0 to 1048576 bytes; a 50 KB file lies inside, so the method returns
					// false for it.
					case "chkMedium" ://(100 kb - 1 mb)
						toFileSize = 1024 * 1024;
						break;				
					case "chkLarge" ://(greater than 1 mb)
						fromFileSize = 1024 * 1024;
						toFileSize = Int64.MaxValue;
						break;
					default:
						fromFileSize = 0;
						fromFileSize = Int64.MaxValue;
						break;
				}
			
				if ((fileSizeRadioValue != null) && (!"chkDontRemember".Equals(fileSizeRadioValue)))
					if (fileSize < fromFileSize || fileSize > toFileSize)
						bFilterOk = true;
			}
			
			return bFilterOk;
		}

		/// <summary>
		/// Reads the checked radio in "groupModified" and returns true when the last write is
		/// before the chosen start date. chkLastWeek counts back seven days from today's midnight,
		/// so a file written ten days ago returns true.
		/// </summary>
		private bool FilterByModifiedDate(FileInstance fi)
		{
			bool bFilterOk = false;

			DateTime lastWriteTime = fi.LastWriteTime;

			string modifiedDateRadioValue = GetRadioGroupValue("groupModified");
			DateTime fromDate = DateTime.MinValue;
			if (modifiedDateRadioValue != null)
			{			
				DateTime today = DateTime.Today;
				switch (modifiedDateRadioValue)			
				{
					case "chkLastWeek" :
						fromDate = today.AddDays(-7);
						break;				
					case "chkLastMonth" :
						fromDate = today.AddMonths(-1);
						break;				
					case "chkLastYear" :
						fromDate = today.AddYears(-1);
						break;
					// Any other name leaves fromDate at DateTime.MinValue, and no write time is
					// earlier, so the result is false.
					default:
						break;
				}
				
				if ((modifiedDateRadioValue != null) && (!"chkDontRemember".Equals(modifiedDateRadioValue)))
					if (lastWriteTime.Ticks < fromDate.Ticks)
						bFilterOk = true;
			}

			return bFilterOk;
		}

		/// <summary>
		/// Visible only if the name text and the quick-pick rules both accept the item.
		/// </summary>
		private bool MatchFilter(ListViewItem item)
		{
			bool bMatchFilter = false;

			RestoreItem restoreItem = (RestoreItem)item.Tag;
			
			string fileName = item.SubItems[0].Text;

			bMatchFilter = FilterByMatchString(fileName) && FilterByQuickPickList(restoreItem.Path, fileName);

			return bMatchFilter;			
		}

		/// <summary>
		/// Rules found in the default rule set get their own icon from IconImageHelper. Any other
		/// rule gets one of two fixed indices, depending on whether any of its paths is on a local
		/// drive.
		/// </summary>
		private int GetImageIndex(ProcessingRules.ProcessingRuleRow row)
		{
			int nIcon = 0;
			if (ProcessingRulesHelper.IsRuleItemExist(ProcessingRulesHelper.GetDefaultRule(null), row.ID))
				nIcon = IconImageHelper.Instance.GetRuleIndex(row.ID);
			else
			{
				bool isLocalDrive = false;
				PathSpec[] p = ProcessingRulesHelper.GetPathsForRule(row);
				foreach (PathSpec ph in p)
				if (IconImageHelper.Instance.IsLocalDrive(ph.Path))
				{
					isLocalDrive = true;
					break;
				}

				if (isLocalDrive)
					nIcon = 15;
				else
					nIcon = 13;
			}

			return nIcon;
		}

		/// <summary>
		/// Doubles single quotes so a value can sit inside a quoted DataTable.Select literal:
		/// "it's" becomes "it''s".
		/// </summary>
		private static string EscapeFilterValue(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Counts the provider's enabled Include rules; LoadQuickPickList uses zero to force and
		/// lock Show All.
		/// </summary>
		private int EnableRuleCount(string providerId)
		{
			int nCount = 0;
			if (mRules != null)
			{
				string selectPath = string.Format("ProviderID = '{0}' AND Action = 'Include'", EscapeFilterValue(providerId));

				foreach (DataRow r in mRules.ProcessingRule.Select(selectPath))
				{
					ProcessingRules.ProcessingRuleRow row = (ProcessingRules.ProcessingRuleRow)r;
					if (row.Enabled)
						nCount++;
				}
			}

			return nCount;
		}

		/// <summary>
		/// Rebuilds the tree from the selected job's Include rules. With the whole-computer rule
		/// enabled, only that rule is added and Show All is disabled. Otherwise that rule is
		/// skipped, and so are disabled rules unless Show All is checked.
		/// </summary>
		private void LoadQuickPickList()
		{	
			if (mJobs.SelectedIndex < 0 || mJobs.SelectedItem == null)
				return;

			ImageComboItem item1 = (ImageComboItem)mJobs.SelectedItem;
			
			JobListItem selectedJob = (JobListItem)item1.Tag;

			// Check provider for Back Me Up!
			mbBackupMyComputerCheck = IsBackupMyComputerCheck(selectedJob.InstanceId);
			// Show All has no effect when every file already passes, so it is disabled in that
			// case.
			mCheckBoxShowAll.Enabled = !mbBackupMyComputerCheck;

			// Disabled Show all button if there is no rule has enabled = true
			// For backup
			if (EnableRuleCount(selectedJob.InstanceId) == 0)
			{
				if (!mCheckBoxShowAll.Checked)
					mCheckBoxShowAll.Checked = true;

				mCheckBoxShowAll.Enabled = false;
			}


			if (mRules != null && selectedJob != null)
			{
				// Tree veiw
				mQuickPickListTreeView.Nodes.Clear();

				string selectPath = string.Format("ProviderID = '{0}' AND Action = 'Include'", EscapeFilterValue(selectedJob.InstanceId));

				foreach (DataRow r in mRules.ProcessingRule.Select(selectPath))
				{				
					ProcessingRules.ProcessingRuleRow row = (ProcessingRules.ProcessingRuleRow)r;

					if (string.Compare(row.ID, sMyRecentPicturesRuleId, true) == 0)
						continue;

					// Back me up
					if (mbBackupMyComputerCheck)
					{
						// Only the whole-computer rule is shown in this mode; every other row
						// before it is passed over, and the loop ends once it is added.
						if (string.Compare(row.ID, sMyComputerDefaultRuleId, true) == 0)
						{
							AddRuleItem(row);
							break;
						}
					}
					else
					{
						if (string.Compare(row.ID, sMyComputerDefaultRuleId, true) == 0)
							continue;

						// For backup
						if (!mCheckBoxShowAll.Checked && !row.Enabled)
							continue;
						

						AddRuleItem(row);
					}					
				}
			}
		}

		/// <summary>
		/// Builds a rule node tagged with its row: grey when disabled, and checked only when
		/// enabled. Rules with a file-type filter get one child per known extension, checked when
		/// that extension is in the rule's current list and the rule is enabled.
		/// </summary>
		private void AddRuleItem(Tanagra.DataClad.DataAccess.ProcessingRules.ProcessingRuleRow row)
		{
			int nIcon = GetImageIndex(row);

			// TreeNode for Rule
			TreeNode ruleNode = new TreeNode(row.Description, nIcon, nIcon);
			ruleNode.Tag = row;
			if (!row.Enabled)
				ruleNode.ForeColor = Color.Gray;
			ruleNode.Checked = row.Enabled;

			// Follow sparce file type
			if (UserRuleDefine.Instance.HasFileTypeFilter(row.ID))
			{	
				string [] customizedRule;

				// Rules with an application ID take their current extensions from UserRuleDefine;
				// rules without one read them from the rule's own filters.
				if (!row.IsApplicationIDNull())
					// well-formated file
					customizedRule = UserRuleDefine.Instance.GetFileTypeExtensions(row.ID, false);
				else
					// falty file
					customizedRule = Tanagra.DataClad.ProcessingRulesHelper.GetFilters(row);

				
				Hashtable rules = UserRuleDefine.Instance.GetExtensions(row.ID);
				IDictionaryEnumerator rEnum = rules.GetEnumerator();

				while (rEnum.MoveNext())
				{ 
					ExtType item = (ExtType)rEnum.Value;
					TreeNode tmpNode = new TreeNode(string.Format("{0} (*.{1})", item.Name, item.Extension),16,16);
					tmpNode.Checked = (UserRuleDefine.IsCurrentList(customizedRule, item.Extension2) && row.Enabled);
					tmpNode.Tag = item;
					ruleNode.Nodes.Add(tmpNode);
				}
			}

			mQuickPickListTreeView.Nodes.Add(ruleNode);
		}

		/// <summary>
		/// Returns the Enabled flag of the provider's whole-computer rule row, or false when the
		/// provider has no such row or no rules are loaded.
		/// </summary>
		private bool IsBackupMyComputerCheck(string instanceId)
		{
			bool bBackupReturn = false;
			if (mRules != null && instanceId != null)
			{
				foreach (DataRow r in mRules.ProcessingRule.Select("ProviderID = '" + EscapeFilterValue(instanceId) + "'"))
				{				
					ProcessingRules.ProcessingRuleRow row = (ProcessingRules.ProcessingRuleRow)r;
					if (string.Compare(row.ID, sMyComputerDefaultRuleId, true) == 0)
					{
						// My Computer had to checked
						bBackupReturn = row.Enabled;
						break;
					}
				}
			}

			return bBackupReturn;
		}

		/// <summary>
		/// Adds a captioned child with the given image index under parentNode.
		/// </summary>
		private void AddNode(TreeNode parentNode, string Caption, int ImageIndex)
		{
			TreeNode Found = new TreeNode(Caption);
			Found.ImageIndex = ImageIndex;
			parentNode.Nodes.Add(Found);
		}
		
		/// <summary>
		/// Builds the "groupType" explorer group around a drop-down of file types. The drop-down is
		/// widened to fit the longest label, and it is never made narrower than its default width.
		/// </summary>
		private ExplorerBarGroupItem CreateWhatTypeGroup()
		{
			ExplorerBarGroupItem group = new ExplorerBarGroupItem("groupType", "What type of file is it?");
		
			ControlContainerItem containerItem = new ControlContainerItem("comboType", "What type");
			mFileTypeComboBox = new ComboBox();
			mFileTypeComboBox.Sorted = true;
			mFileTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

			Tanagra.Utility.FileTypeScanner.FileType[] fileTypes = GetFileTypeFromQuickList(true);
			int dropDownWidth  = CalculateStrTypeWidths(fileTypes);
			if (dropDownWidth > mFileTypeComboBox.DropDownWidth)			
				mFileTypeComboBox.DropDownWidth = dropDownWidth;

			mFileTypeComboBox.DataSource =  fileTypes;
			mFileTypeComboBox.Name = "comboType";
			mFileTypeComboBox.Text = "What type";
			containerItem.Control = mFileTypeComboBox;
			containerItem.Expanded = true;
			group.SubItems.Add(containerItem);

			return group;
		}

		/// <summary>
		/// Returns the Name of the first checked radio button in the named group, or null when the
		/// group is absent or none is checked. Each sub-item's control is cast to RadioButton.
		/// </summary>
		private string GetRadioGroupValue(string groupName)
		{
			foreach (ExplorerBarGroupItem group in explorerBar1.Groups)
			{
				if (group.Name.Equals(groupName))
				{
					foreach (ControlContainerItem item in group.SubItems)
					{
						RadioButton rad = (RadioButton)item.Control;
						if (rad.Checked)
							return rad.Name;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Measures each file-type label in the combo's font and returns the widest plus 20 pixels
		/// of padding; a widest label of 140 gives 160. The Graphics object is disposed before
		/// returning.
		/// </summary>
		private int CalculateStrTypeWidths(Tanagra.Utility.FileTypeScanner.FileType[] fileTypes)
		{
			int result = 0;
			Graphics g = CreateGraphics();
			
			int itemWidth;
			foreach(Tanagra.Utility.FileTypeScanner.FileType fileType in fileTypes) 
			{
				itemWidth = (int)g.MeasureString(fileType.ToString(), mFileTypeComboBox.Font).Width;
				if (itemWidth > result)
                    result = itemWidth;	
			}
			g.Dispose();
			return result + 20;
		}

		// add for file type combobox 
		private Tanagra.Utility.FileTypeScanner.FileType[] GetFileTypeFromQuickList(bool includeAllItem)
		{
			ArrayList arrList = new ArrayList();
			if (includeAllItem)
				arrList.Add(new Tanagra.Utility.FileTypeScanner.FileType("*.*", " All File Types"));

			if (mRules != null)
			{
				foreach (ProcessingRules.ProcessingRuleRow row in mRules.ProcessingRule)
				{
					PathSpec[] p = ProcessingRulesHelper.GetPathsForRule(row);
					if (row.Enabled && row.Action == "Include")
					{
						try
						{
							string[] sparceType = new string[] {};
							if(row.IsApplicationIDNull())
							{
								ProcessingRules.FiltersRow[] filterRow = row.GetFiltersRows();
								
								foreach(ProcessingRules.FiltersRow filR in filterRow)
								{
									ProcessingRules.FileTypesRow[] fileTypesRow = filR.GetFileTypesRows();
									foreach(ProcessingRules.FileTypesRow fileTypR in fileTypesRow)
									{
										ProcessingRules.TypeRow[] typeRow = fileTypR.GetTypeRows();
										if(typeRow.Length > 0)
										{
											// Added to the types of earlier rows.
											string[] types = new string[sparceType.Length + typeRow.Length];
											sparceType.CopyTo(types, 0);
											for(int i = 0; i < typeRow.Length; i++)
												types[sparceType.Length + i] = typeRow[i].Type_text;
											sparceType = types;
										}
									}
								}
							}
							else
							{
								Console.WriteLine("{0}: \n\tProviderID: {1}\n\tApplicationID: {2}", 
									row.Description, row.ProviderID, row.ApplicationID);
								sparceType = KnownApplicationsHelper.Instance.GetFileTypes(new Guid(row.ApplicationID));
							}

							// Null path texts are logged and left out, so pathList can be shorter
							// than the rule's path rows.
							ArrayList pathList = new ArrayList();
										
							foreach (ProcessingRules.PathRow path in row.GetPathRows())
							{
								if (path.IsPath_textNull()) 
									DBG.ERROR("Encountered a null path in rule: " + row.ID);
								else
                                {
									pathList.Add(path.Path_text);
                                    Console.WriteLine("Rule: {0} \n\tPath: {1}", row.Description, path.Path_text);
                                }
							}					

							foreach (string strType in sparceType)
							{
                                Console.WriteLine("\t\t{0} ({1}) {2}", row.Description, strType, p[0].Path);
								bool bExisted = false;
                                // Filter duplicated item type and path
								foreach (FileTypeScanner.FileType existed in arrList)
									if (String.Compare(row.Description, existed.Name, true) == 0 &&
										String.Compare(strType, existed.Extension, true) == 0)
									{
										bExisted = true;
										break;
									}

								if (!bExisted)
									arrList.Add(new FileTypeScanner.FileType(strType, row.Description, p[0].Path, pathList));
							}

						} catch(Exception e) {
                            Console.WriteLine("Error: {0}",e.ToString());
						}
					}
				}
			}

			return (FileTypeScanner.FileType[])arrList.ToArray(typeof(FileTypeScanner.FileType));			
		}		

		/// <summary>
		/// Clears the cache and enumerates the provider from its root, with a null path and no
		/// extension filter.
		/// </summary>
		private void DoRefreshFiles()
		{
			try
			{
				mRecoverableFiles.Clear();

				string[] fileExtensions = null;

				if (mProvider != null)
					RecursiveEnumFiles(mProvider, null, fileExtensions);
			}
			finally
			{}	
		}

		/// <summary>
		/// Depth first: records every version of each file at this level, then recurses into each
		/// folder. When fileExtensions is given, only names ending, in upper case, with one of them
		/// are kept.
		/// </summary>
		private void RecursiveEnumFiles(IBackupProvider provider, string path, string[] fileExtensions)
		{
			foreach (string file in provider.EnumerateFiles(path))
			{
				if (fileExtensions != null)
				{
					bool bMatchExt = false;
					foreach (string fileExtension in fileExtensions)
						if (file.ToUpper().EndsWith(fileExtension))
						{
							bMatchExt = true;
							break;
						}

					if (!bMatchExt)
						// Filter file by matched File Extension
						continue;
				}

				// Each FileInstance is one stored version. The first is shown with its folder in
				// the Location column; later ones are shown as versions ago.
				IEnumerable instances = provider.EnumerateInstances(Path.Combine(path, file), false);

				int i = 0;
				// Add an entry for each version of the file.
				foreach (FileInstance fi in instances)
				{
					string[] arItemList = new string[4];
					if (i == 0)
					{
						arItemList[0] = file;
						arItemList[1] = path;
					}
					else
					{
						arItemList[0] = file;
                        // The second instance reads "  (1 version ago)" and the third "  (2
                        // versions ago)".
                        arItemList[1] = "  (" + i + " version" + (i > 1 ? "s" : "") + " ago)";
					}

					arItemList[2] = Tanagra.Utility.Formatter.BytesToKBMBGB(Convert.ToUInt64(fi.Length));
					arItemList[3] = fi.LastWriteTime.ToString();

					ListViewItem item = new ListViewItem(arItemList);

					RestoreItem restoreItem =
						new RestoreItem(provider, Path.Combine(path, file), fi);

					item.Tag = restoreItem;

					FontStyle fs = FontStyle.Regular;
					// i is tested before it is incremented, so only the first instance stays
					// regular; later versions are italic blue, and deleted ones are also struck
					// out.
					if (i++ > 0)
					{
						fs = FontStyle.Italic;
						item.ForeColor = System.Drawing.Color.Blue;
					}
					if (fi.Deleted)
						fs |= FontStyle.Strikeout;
					item.Font = new Font(item.Font, fs);

					RecoverableFileListItem it = new RecoverableFileListItem();
					// Subtracting the ticks from Int64.MaxValue makes newer versions give smaller
					// numbers, so among keys of equal length the newest version of a file sorts
					// first.
					it.sortKey = file + path + (Int64.MaxValue - fi.LastWriteTime.Ticks);
					it.item = item;

					mRecoverableFiles.Add(it);

				}
			}

			foreach (string dir in provider.EnumerateFolders(path))
			{
				// A null root uses the folder name as it is. A bare drive such as "C:" gets a
				// backslash first, so the child path is "C:\dir" and not the drive-relative
				// "C:dir".
				RecursiveEnumFiles(provider, (path == null ? dir : Path.Combine(path.EndsWith(":") ? path+"\\": path, dir)), fileExtensions);
			}		
		}

		/// <summary>
		/// Order matters: the file-type group is built before the jobs are loaded, and selecting a
		/// job in PopulateJobsControl raises SelectedIndexChanged, which runs the first search.
		/// </summary>
		private void RestoreSelection_Load(object sender, System.EventArgs e)
		{
			InitializeRemoting();

			ExplorerBarGroupItem  group = CreateWhatTypeGroup();
			explorerBar1.Groups.Add(group);

			PopulateJobsControl();
		}

		/// <summary>
		/// Outside the designer, registers a named-pipe remoting channel with binary formatting in
		/// both directions; the server side deserializes at the Low type-filter level.
		/// </summary>
		private void InitializeRemoting()
		{
			if (!DesignMode)
			{
				BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
				serverProv.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

                BinaryClientFormatterSinkProvider clientProv = new BinaryClientFormatterSinkProvider();

				IDictionary channelProperties = new Hashtable();
				channelProperties["name"] = "Gartelix_Restore";	//Name the channel so it can be reused
				channelProperties["pipe"] = "Gartelix_Restore";	//Specify the pipe to create. Can be an arbitrary name 

                Microsoft.Samples.Runtime.Remoting.Channels.Pipe.PipeChannel pipeChannel = new Microsoft.Samples.Runtime.Remoting.Channels.Pipe.PipeChannel(channelProperties, clientProv, serverProv);
                System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(pipeChannel);
			}
		}

		/// <summary>
		/// The sorter is detached so items added during the search are not sorted one at a time,
		/// and is reattached afterwards.
		/// </summary>
		private void mSearchButton_Click(object sender, System.EventArgs e)
		{
			if (mFileListView.ListViewItemSorter != null)
				mFileListView.ListViewItemSorter = null;

			DoSearch();
			
			if (mFileListView.ListViewItemSorter == null)
				mFileListView.ListViewItemSorter = lvwColumnSorter; 
		}

		/// <summary>
		/// Detaches the restore-error handler from the frame's provider so a later visit can
		/// subscribe again without doubling it.
		/// </summary>
		private void RestoreSelection_PageLeave(object sender, Microsoft.Windows.Forms.Navigation.PageEventArgs e)
		{
			Hashtable frameSettings = (Hashtable)Frame.Tag;
			IBackupProvider provider = (IBackupProvider)frameSettings["provider"];
			if (provider != null && mNotifyHandler != null)
			{
				provider.Notify -= mNotifyHandler;
				mNotifyHandler = null;
			}
		}

		/// <summary>
		/// Rebuilds the tree first, so the search below filters by the new job's rules. It then
		/// switches to the cached or newly created provider, clears the cache to force enumeration,
		/// and restores an ascending sort.
		/// </summary>
		private void mJobs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Get IProvider and load quickpick list
			ImageComboItem item = (ImageComboItem)mJobs.SelectedItem;
			JobListItem selectedJob = (JobListItem)item.Tag;
			if (selectedJob == null || selectedJob.InstanceId == null)
				return;

			LoadQuickPickList();

			if (mFileListView.ListViewItemSorter != null)
				mFileListView.ListViewItemSorter = null;

			if (!mProviders.ContainsKey(selectedJob.InstanceId))
				mProviders[selectedJob.InstanceId] = CreateProvider(selectedJob);
			mProvider = (IBackupProvider)mProviders[selectedJob.InstanceId];

			if (mProvider != null)
			{
				mRecoverableFiles.Clear();
				DoSearch();
			}

			if (this.mFileListView.ListViewItemSorter == null)
			{
				mFileListView.ListViewItemSorter = lvwColumnSorter;
				mFileListView.Sorting = SortOrder.Ascending;
				mFileListView.Sort();
			}
		}

		/// <summary>
		/// Finds the registered backup provider named by the instance's settings, loads it, and
		/// configures it with the instance's ProviderSettings pairs, where row i holds the key in
		/// column 0 and the value in column 1. proxy_filecopy is then forced to false. An item
		/// without settings yields null.
		/// </summary>
		private IBackupProvider CreateProvider(JobListItem item)
		{
			IProvider provider = null;

			XMLSettings.Settings instanceSettings = item.InstanceSettings;

			if (instanceSettings != null)
			{
				RegisteredProvider registered = RegisteredProvider.GetRegisteredProvider(
					ConfigManager.Instance.PathToConfig("providers"),
					instanceSettings.GetSettingStr("Instance","Name",null),
					"Backup");

				provider = RegisteredProvider.LoadProvider(
					ConfigManager.Instance.PathToConfig("providers"),
					registered);

				Hashtable settings = new Hashtable();
				string[,] providerSettings = instanceSettings.GetSettingAll("ProviderSettings");
				if (providerSettings != null)
				{
					for (int i = 0; i < providerSettings.GetLength(0); i++)
						settings[providerSettings[i,0]] = providerSettings[i,1];
				}

				//Disable IBackupProvider special behavior such as copying to a temp dir and reading it back
				//This will slow down our code in some scenarios.
				//this option was added for the 2.0 restoration
				settings["proxy_filecopy"] = false;

				provider.Config(settings);
			}

			return (IBackupProvider)provider;
		}

		/// <summary>
		/// The finally block makes sure a selection is attempted, or the controls disabled, even if
		/// loading the instances throws.
		/// </summary>
		private void PopulateJobsControl()
		{
			try
			{
				LoadInstances();
			}
			finally
			{
				SetSelectedJob();
			}
		}

		/// <summary>
		/// Selects the job whose InstanceId matches the Job command-line switch, compared
		/// case-insensitively, or the first job otherwise. With no jobs at all, the search controls
		/// are disabled.
		/// </summary>
		private void SetSelectedJob()
		{
			if (mJobs.Items.Count > 0)
			{
				Hashtable frameSettings = (Hashtable)Frame.Tag;
				ArgumentsParser args = (ArgumentsParser)frameSettings[CommandSwitch.Arguments];
				int selectedIndex = 0;
				if (args[CommandSwitch.Job] != null)
				{
					foreach (ImageComboItem item in mJobs.Items)
					{
						JobListItem jli = (JobListItem)item.Tag;
						if (String.Compare(jli.InstanceId, args[CommandSwitch.Job], true) == 0)
						{
							selectedIndex = mJobs.Items.IndexOf(item);
							break;
						}
					}
				}
				mJobs.SelectedIndex = selectedIndex;
			}
			else
			{
				this.mCheckBoxShowAll.Enabled = false;
				this.mSearchButton.Enabled = false;
                this.mShowDeletedFilesCheckbox.Enabled = false;
			}
		}

		/// <summary>
		/// A job handed over in the frame settings as "joblistitem" becomes the only entry;
		/// otherwise every instance file is loaded.
		/// </summary>
		private void LoadInstances()
		{
			Hashtable frameSettings = (Hashtable)Frame.Tag;
			if (frameSettings.ContainsKey("joblistitem"))
			{
				mJobs.Items.Clear();
				JobListItem item = (JobListItem)frameSettings["joblistitem"];
				mJobs.Items.Add(new ImageComboItem(item.Name, 
					1, item));
			}
			else
				LoadExistingInstances();
		}

		/// <summary>
		/// Loads each *.xml file in the install's instances folder. A bad file is logged and
		/// skipped, and a missing folder is logged with an empty combo as the result.
		/// </summary>
		private void LoadExistingInstances()
		{
			try
			{
				mJobs.Items.Clear();

				string sInstancePath = Path.Combine(ConfigManager.Instance.InstallDir, "instances");

				string[] instanceFiles = Directory.GetFiles(sInstancePath, "*.xml");
				if (instanceFiles.Length > 0)
				{
					foreach (string f in instanceFiles)
						try
						{
							LoadInstance(f);
						}
						catch (Exception e)
						{
							DBG.ERROR(e.ToString());
						}
				}
				else
					DBG.INFO("No provider instances found");
			}
			catch (Exception e)
			{
				DBG.ERROR(e.ToString());
			}
		}

		/// <summary>
		/// Reads the instance's fields with fallbacks; the ID falls back to the file path itself.
		/// The job is listed only if its provider type allows restore.
		/// </summary>
		private void LoadInstance(string instanceFile)
		{
			XMLSettings.Settings p = new XMLSettings.Settings("Controller",instanceFile);
			DBG.INFO("Found Instance: " + p.GetSettingStr("Instance","User Name","<unknown>"));

			string instanceId = p.GetSettingStr("Instance", "ID", instanceFile);
			string userName = p.GetSettingStr("Instance", "User Name", "<unknown>");
			string name = p.GetSettingStr("Instance", "Name", "<unknown>");
			string providerTypeId = p.GetSettingStr("Instance", "ProviderTypeID", "<unknown>");

            JobListItem item = new JobListItem(userName, instanceId, p);
            
			int nImageIndex = IconImageHelper.Instance.GetProviderIndex(name);
            if(EnableRestore(providerTypeId))
                mJobs.Items.Add(new ImageComboItem(userName, nImageIndex, item));
            
		}

		/// <summary>
		/// Reads EnableRestore from the provider type's section of RegisteredProviders.xml; a
		/// missing value counts as true. The file is read again for each instance.
		/// </summary>
		private bool EnableRestore(string providerTypeId)
		{
			string pathToSettings = Path.Combine(ConfigManager.Instance.PathToConfig("providers"), "RegisteredProviders.xml");
			XMLSettings.Settings p = LoadRegisteredProviderSettings(pathToSettings);
            return Convert.ToBoolean(p.GetSettingStr(providerTypeId, "EnableRestore", bool.TrueString));
		}

		/// <summary>
		/// Throws when the file is missing; within LoadExistingInstances that exception skips the
		/// instance being loaded.
		/// </summary>
		private XMLSettings.Settings LoadRegisteredProviderSettings(string pathToSettings)
		{
			if (!File.Exists(pathToSettings))
			{
				DBG.ERROR("RegisteredProviders.xml is missing");
				throw new Exception("RegisteredProviders.xml is missing");
			}

			return new XMLSettings.Settings(string.Empty, pathToSettings);
		}

		/// <summary>
		/// Selects every listed item and counts them all at once, while mbSelectAll suppresses the
		/// per-item tally in SelectedIndexChanged.
		/// </summary>
		private void mSelectAllLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			long totalSize = 0;
			long fileCount = 0;
			mbSelectAll = true;

			foreach (ListViewItem item in mFileListView.Items)
			{
				item.Selected = true;
				item.UseItemStyleForSubItems = true;

				fileCount++;
				totalSize += ((RestoreItem)item.Tag).Instance.Length;
			}
			mbSelectAll = false;

			mFileSummary.Text = fileCount + " file" + (fileCount > 1 ? "s" : "") + " (" +
				Tanagra.Utility.Formatter.BytesToKBMBGB(Convert.ToUInt64(totalSize)) + ")";
		}
		
		/// <summary>
		/// Deselects inside one list update to avoid repainting for each item.
		/// </summary>
		private void mSelectNoneLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			mFileListView.BeginUpdate();
			UnSelectAll();
			mFileListView.EndUpdate();
		}
		private void mFileListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{        
			// Dont' count when mSelectAllLinkLabel 
			if (!mbSelectAll)
				TallySelectedItem();
		}

		/// <summary>
		/// Sums the stored size of each selected version for the summary label; two items of 1024
		/// and 2048 bytes show as 2 files with 3072 bytes formatted by BytesToKBMBGB.
		/// </summary>
		private void TallySelectedItem()
		{
			long totalSize = 0;
			// Calculate SelectedItems
			foreach (ListViewItem item in mFileListView.SelectedItems)
				totalSize += ((RestoreItem)item.Tag).Instance.Length;

			long iTotal = mFileListView.SelectedItems.Count;
				
			// Update label code here
			mFileSummary.Text = iTotal + " file" + (iTotal > 1 ? "s" : "") + " (" +
				Tanagra.Utility.Formatter.BytesToKBMBGB(Convert.ToUInt64(totalSize)) + ")";
		}

		/// <summary>
		/// Each deselection still runs the tally through SelectedIndexChanged; the summary is then
		/// set to the zero text directly.
		/// </summary>
		private void UnSelectAll()
		{
			// Dont update when iterate selectedIndexChange method
			foreach (ListViewItem item in mFileListView.Items)
			{
				item.Selected = false;
			}

			this.mFileSummary.Text = "0 files (0 KB)";			
			mbSelectAll = false;
		}

		// Handle RadioButton
		private void mUserSelectRadioBtn_Click(object sender, System.EventArgs e)
		{
			DoSelectFolder();
		}

		private void mThisFolderLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Checks the radio first so the chosen folder is used by GoNextPage.
			mUserSelectRadioBtn.Checked = true;
			DoSelectFolder();
		}

		/// <summary>
		/// Opens the browser at the previous choice. Only OK stores the path and shows it in the
		/// link; cancelling leaves mUserSelectedRestorePath as it was, which is null if nothing was
		/// chosen yet.
		/// </summary>
		private void DoSelectFolder()
		{
			mFolderBrowserDialog.Description = "Select a destination folder for your restore.";
			mFolderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;

			if (mUserSelectedRestorePath != null)
				mFolderBrowserDialog.SelectedPath = mUserSelectedRestorePath;

			DialogResult result = mFolderBrowserDialog.ShowDialog();

			if (result == DialogResult.OK)
			{
				mUserSelectedRestorePath = mFolderBrowserDialog.SelectedPath;
				this.mThisFolderLink.Text = mFolderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// Like DoSelectFolder but stores into mUserSelectedPath, and shortens a long path for the
		/// link: a 30-character path shows its first 20 characters followed by "...".
		/// </summary>
		private void DoUserSelect()
		{
			mFolderBrowserDialog.Description = "Select a destination folder for your restore.";
			mFolderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;

			if (mUserSelectedPath != null)
				mFolderBrowserDialog.SelectedPath = mUserSelectedPath;

			DialogResult result = mFolderBrowserDialog.ShowDialog();

			if (result == DialogResult.OK)
			{
				mUserSelectedPath = mFolderBrowserDialog.SelectedPath;
				if(mUserSelectedPath.Length > 20)
					mThisFolderLink.Text = mFolderBrowserDialog.SelectedPath.Substring(0, 20) + "...";
				else
					mThisFolderLink.Text = mFolderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// Works on copies of the selected items, so renaming does not change the list's tags. With
		/// a destination folder, colons are replaced ("C:\docs\a.txt" becomes "C_\docs\a.txt") and
		/// the folder is put in front. Versions sharing one path are all renamed with their
		/// InstanceID. It then runs the restore behind a modal progress window.
		/// </summary>
		private bool DoRestore()
		{
			Hashtable frameSettings = (Hashtable)Frame.Tag;
			string destinationFolder = (string)frameSettings["destination_folder"];
			RestoreItem[] items = ((RestoreItem[])frameSettings["restore_item_list"]);
			IBackupProvider provider = (IBackupProvider)frameSettings["provider"];

			Hashtable paths = new Hashtable();
			Hashtable dups = new Hashtable();

			//  If multiple version of the file are restored then they must be renamed.
			// Determine if any item will be a duplicate, if so, rename all instances of the file.
			// ie: versions, /foo/a.txt, /test/a.txt.
			foreach (RestoreItem tmp in items)
			{
				RestoreItem restoreItem  = 
					new RestoreItem(tmp.Provider, tmp.Path, tmp.Instance);
				
				string sPath = null;
				
				// See if the destination folder is there.
				if (destinationFolder == string.Empty)
					sPath = restoreItem.Path;
				else
					sPath = restoreItem.Path.Replace(":","_");

				// Trace: versions 5 and 9 of "C:\docs\a.txt" to the desktop. Version 5 is stored
				// as "C_\docs\a.txt". Version 9 is a duplicate and becomes "C_\docs\a.9.txt", and
				// version 5 is moved to "C_\docs\a.5.txt". A third version 12 still finds the old
				// key in dups and becomes "a.12.txt".
				if (dups[sPath] == null)
				// No dups so far...
				{
					restoreItem.Path = sPath;
					dups[restoreItem.Path] = restoreItem;
					paths[restoreItem.Path] = restoreItem;
				}
				else
				// We've got a duplicate...
				{
					string sPathWrkStrg = sPath + ".";
					string sExt = "";
					int index = sPath.LastIndexOf(".");
					// A dot before the last separator belongs to a folder, as in "C_\v1.2\README",
					// so such names just get ".<id>" appended: "C_\v1.2\README.12".
					if (index > 0 && index > sPath.LastIndexOfAny(new char[] { '\\', '/' }))
					{
						sPathWrkStrg = sPath.Substring(0,index+1);
						sExt = sPath.Substring(index);
					}

					restoreItem.Path = sPathWrkStrg + restoreItem.Instance.InstanceID.ToString() + sExt;
					paths[restoreItem.Path] = restoreItem;
					dups[restoreItem.Path] = restoreItem;

					// Fix the first item.
					if (paths[sPath] != null)
					{
						RestoreItem tmpItem = (RestoreItem)paths[sPath];
						paths.Remove(sPath);
						tmpItem.Path = sPathWrkStrg + tmpItem.Instance.InstanceID.ToString() + sExt;
						paths[tmpItem.Path] = tmpItem;
						dups[tmpItem.Path] = tmpItem;
					}
				}
			}

			// Set path info
			foreach (string k in paths.Keys)
			{
				RestoreItem tmpItem = (RestoreItem)paths[k];
				{
					// With an empty destination the paths stay unchanged, and files go back to
					// their original locations.
					if (destinationFolder.Length > 0)
					{
						tmpItem.Path = destinationFolder + "\\" + tmpItem.Path;
						DBG.VERBOSE(tmpItem.Path);
					}
				}
			}

			bool bUserCancel = false;
			bool bCommandRun = false;

			// Wait until the backup destination media is available.
			if (!provider.ReadyToProcess(true))
			{
				// Either answer returns false, which keeps the wizard on this page.
				DialogResult result = MessageBox.Show(this,
                    "The backup destination is not available.\n Please connect the destination",
					"Restore - Unavailable backup destination",
					MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);	
				return false;
			}

            mRestoreCommand = new RestoreCommand(paths.Values, provider);
            mRestoreCommand.Notify += new ProgressEventHandler(mRestoreCommand_Notify);
            mRestoreProgress = new RestoreProgressWindow(mRestoreCommand);
            // Run is called before ShowDialog; the dialog stays up until mRestoreCommand_Notify
            // closes it from the restore thread.
            mRestoreCommand.Run();

            bCommandRun = true;
            DialogResult progressResult = mRestoreProgress.ShowDialog();
            // Cancel counts as a user cancel only when the progress window reports that the user
            // cancelled.
            if (progressResult == DialogResult.Cancel && mRestoreProgress.GetUserCancel())
                bUserCancel = true;
            mRestoreProgress.Dispose();

			// Success needs no user cancel and no Error event recorded in mRestoreFailed.
			if (!bUserCancel && bCommandRun != false && !mRestoreFailed)
			{
				string message = null;
				if (destinationFolder.Length > 0)
                    message = string.Format("Restore complete.  Your files are in the folder in \"{0}\".  Click OK to open this folder.", destinationFolder);
				else
                    message = "Restore complete.  Your files have been restored to their original locations.";

				return true;
			}

			return false;
		}

		/// <summary>
		/// Runs on the restore thread. Complete, Cancel and Error events record whether the run
		/// failed and close the progress window through Invoke.
		/// </summary>
		private void mRestoreCommand_Notify(object sender, ProgressEventArgs args)
		{
			// Command complete, close the progress notifier.  We have to invoke, because this gets called from
			// the restore thread.
			if (args.Type == ProgressEventType.COMPLETE || args.Type == ProgressEventType.CANCEL || args.Type == ProgressEventType.Error)
			{
				mRestoreFailed = args.Type == ProgressEventType.Error;
				this.Invoke(new MethodInvoker(mRestoreProgress.Close));
			}
		}
		/// <summary>
		/// Enter runs a search from the name box and marks the key handled so the text box does not
		/// process it further.
		/// </summary>
		private void mFileNameTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == Convert.ToChar(Keys.Enter))
			{
				DoSearch();
				e.Handled = true;
			}
		}
		/// <summary>
		/// Clicking the sorted column again flips the order; any other column becomes the sort
		/// column in ascending order.
		/// </summary>
		private void mFileListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListView lvw = (ListView)sender;
			// Determine if clicked column is already the column that is being sorted.
			if (e.Column == lvwColumnSorter.SortColumn)
			{
				// Reverse the current sort direction for this column.
				if (lvwColumnSorter.Order == SortOrder.Ascending)
					lvwColumnSorter.Order = SortOrder.Descending;
				else
					lvwColumnSorter.Order = SortOrder.Ascending;
			}
			else
			{
				// Set the column number that is to be sorted; default to ascending.
				lvwColumnSorter.SortColumn = e.Column;
				lvwColumnSorter.Order = SortOrder.Ascending;
			}      
			// Perform the sort with these new sort options.
			lvw.Sort();
		}

		/// <summary>
		/// Rebuilds the path and extension sets from checked top-level rules only. "*" paths are
		/// skipped, and a trailing backslash is trimmed: "C:\Docs\" is stored as "C:\Docs".
		/// Extensions come only from checked children of checked rules.
		/// </summary>
		private void RefreshSelectedFilter()
		{
			try
			{
				mhtPath.Clear();
				mhtExtension.Clear();

				foreach (TreeNode node in mQuickPickListTreeView.Nodes)
				{
					if (node.Checked)
					{
						// Prepare list of path
						PathSpec[] path = ProcessingRulesHelper.GetActualPathsForRule((ProcessingRules.ProcessingRuleRow)node.Tag);
						foreach(PathSpec pathItem in path)
						{
							// TH custom type
							if (String.Compare(pathItem.Path, "*") == 0)
								continue;

							// Trim ending backslash
							if (!mhtPath.ContainsKey(pathItem.Path))
							{
								string specItem = pathItem.Path;
								int index = specItem.LastIndexOf("\\");
								int length = specItem.Length;
								if (index > 0 && index == (length - 1))
									specItem = specItem.Substring(0,index);

								mhtPath[specItem] = true;
							}
						}
					}
					else
						continue;

					// Get extensions for quickpicklist checked
					int nChildNodeCount = node.Nodes.Count;
					for(int i = 0; i < nChildNodeCount; i++)
					{
						TreeNode tmp = node.Nodes[i];
						if (tmp.Checked)
						{
							ExtType item = (ExtType) tmp.Tag;
							if (!mhtExtension.ContainsKey(item.Extension))
								mhtExtension[item.Extension] = true;
						}
					}
				}
			}
			catch (Exception exception)
			{
				DBG.ERROR(exception.ToString());
			}
		}

		/// <summary>
		/// Copies the node's checked state to its direct children; each child's own AfterCheck then
		/// passes it further down.
		/// </summary>
		private void CheckChildNode(TreeNode currentNode)
		{
			int count = currentNode.GetNodeCount(true);
			if (count > 0)
			{
				foreach (TreeNode node in currentNode.Nodes)
					node.Checked = currentNode.Checked;
			}
		}

		private void mCheckBoxShowAll_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadQuickPickList();
		}

		/// <summary>
		/// A user click sets userInvoke. Nodes at or under it take the state downward. Nodes at or
		/// above it check their parent when that parent is unchecked, so checking a file type
		/// checks its rule, but unchecking one leaves the rule checked.
		/// </summary>
		private void mQuickPickListTreeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// UserInvoke for check all child nodes and don't check allchild's child
			if (e.Action == TreeViewAction.ByMouse || e.Action == TreeViewAction.ByKeyboard) userInvoke = e.Node;

			// Check all child nodes
			if (IsDescendent(userInvoke, e.Node))
				CheckChildNode(e.Node);

			// Check parent if a child was checked
			if (IsDescendent(e.Node, userInvoke))
			{
				TreeNode parent = e.Node.Parent;
				if (parent == null)
					return;

				if (!parent.Checked)
					parent.Checked = e.Node.Checked;
			}
		}

		/// <summary>
		/// Prefix test on the tree's FullPath text; a node counts as its own descendant.
		/// </summary>
		private bool IsDescendent(TreeNode parent, TreeNode desc)
		{
			return ((desc.FullPath.IndexOf(parent.FullPath) == 0));
        }

        /// <summary>
        /// Rebuilds the view from the cache, since the cache is not cleared; only the deleted-files
        /// filter changes.
        /// </summary>
        private void mShowDeletedFilesCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (mFileListView.ListViewItemSorter != null)
                mFileListView.ListViewItemSorter = null;

            DoSearch();

            if (mFileListView.ListViewItemSorter == null)
                mFileListView.ListViewItemSorter = lvwColumnSorter;
        }

        /// <summary>
        /// Records every non-success result from the provider during a restore; GoNextPage hands
        /// the list to the completion page.
        /// </summary>
        private void provider_Notify(object o, ProviderEventArgs a)
		{
			if (a.Result != ResultCode.SUCCESS)
				mRestoreErrors.Add(a);
		}

		/// <summary>
		/// Pairs a prepared list item with its sortKey; CompareTo orders items by a
		/// culture-sensitive comparison of sortKey.
		/// </summary>
		private class RecoverableFileListItem : System.IComparable
		{
			public string sortKey;
			public ListViewItem item;
			public int CompareTo(Object obj)
			{
				RecoverableFileListItem other = (RecoverableFileListItem)obj;
				return this.sortKey.CompareTo(other.sortKey);
			}
		}

        private void mCheckBoxShowAll_Click(object sender, EventArgs e)
        {
        }
	}
}
