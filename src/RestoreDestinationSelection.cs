using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Windows.Forms.Navigation;

using Tanagra.Utility;
using Tanagra.DataClad.Providers;
using Tanagra.BMU.BusinessLogic;

namespace Restore2
{	
    /// <summary>
    /// Wizard page that records the chosen restore destination under "destination_folder" in the
    /// Hashtable held in Frame.Tag, then runs the restore with a modal progress window.
    /// </summary>
    public class RestoreDestinationSelection : Microsoft.Windows.Forms.Navigation.Page
    {
        const int SW_SHOWNORMAL = 1;
        public enum RestoreType
        {
            Desktop =   1,
            Original =  2, 
            UserSelect = 3,
        }

        [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        public static extern int ShellExecuteA(int hwnd,string lpOperation,string lpFile,string lpParameters, string lpDirectory, int nShowCmd);            

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel mThisFolderLink;
        private System.Windows.Forms.RadioButton mUserSelectRadioBtn;
        private System.Windows.Forms.RadioButton mOriginalRadioBtn;
        private System.Windows.Forms.RadioButton mDesktopRadioBtn;
        private System.Windows.Forms.FolderBrowserDialog mFolderBrowserDialog;

        private Tanagra.BMU.BusinessLogic.RestoreCommand mRestoreCommand = null;
        private Tanagra.BMU.RestoreProgressWindow mRestoreProgress = null;
        private bool mRestoreFailed = false;

        private string mUserSelectedRestorePath = null;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public RestoreDestinationSelection()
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
        /// Returns false, keeping the wizard on this page, when no folder was chosen or the restore
        /// was cancelled or failed. It navigates to RestoreComplete only after DoRestore succeeds.
        /// </summary>
        public override bool GoNextPage()
        {
            Hashtable restore_hash = (Hashtable)Frame.Tag;

            if( mDesktopRadioBtn.Checked)
            {
                int retry_num =0;
                string retry_str = "";

                string destination_path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Restored Items");
                string real_destination_path = destination_path;
                // Finds the first free name by appending a counter: "Restored Items", then
                // "Restored Items.1", "Restored Items.2" and so on. The folder is not created
                // here, so the name is only free when checked.
                while(System.IO.Directory.Exists(destination_path))
                {
                    retry_num++;
                    retry_str ="."+retry_num.ToString();
                    destination_path = real_destination_path + retry_str; 
                }
                restore_hash["destination_folder"] = destination_path;
            }
            else if( mOriginalRadioBtn.Checked)
                restore_hash["destination_folder"] = String.Empty;
            else
            {
                // If no folder has been chosen yet, the browser is opened here. Dismissing it
                // leaves the path null and blocks navigation.
                if( mUserSelectedRestorePath == null)
                    DoSelectFolder();
                if( mUserSelectedRestorePath == null)
                    return false;
                restore_hash["destination_folder"] =  mUserSelectedRestorePath;
            }

            if( DoRestore())
               Go( typeof(RestoreComplete));
            else
            {
                //restore cancelled or failed
                return false;
            }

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
            this.mThisFolderLink = new System.Windows.Forms.LinkLabel();
            this.mUserSelectRadioBtn = new System.Windows.Forms.RadioButton();
            this.mOriginalRadioBtn = new System.Windows.Forms.RadioButton();
            this.mDesktopRadioBtn = new System.Windows.Forms.RadioButton();
            this.mFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(80, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(464, 48);
            this.label1.TabIndex = 1;
            this.label1.Text = "Where do you want to put your restored items?";
            // 
            // mThisFolderLink
            // 
            this.mThisFolderLink.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mThisFolderLink.Location = new System.Drawing.Point(136, 208);
            this.mThisFolderLink.Name = "mThisFolderLink";
            this.mThisFolderLink.Size = new System.Drawing.Size(432, 88);
            this.mThisFolderLink.TabIndex = 7;
            this.mThisFolderLink.TabStop = true;
            this.mThisFolderLink.Text = "Click here to select restore destination";
            this.mThisFolderLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mThisFolderLink_LinkClicked);
            // 
            // mUserSelectRadioBtn
            // 
            this.mUserSelectRadioBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mUserSelectRadioBtn.Location = new System.Drawing.Point(112, 176);
            this.mUserSelectRadioBtn.Name = "mUserSelectRadioBtn";
            this.mUserSelectRadioBtn.Size = new System.Drawing.Size(288, 24);
            this.mUserSelectRadioBtn.TabIndex = 6;
            this.mUserSelectRadioBtn.Text = "Restore to a folder I specify:";
            // 
            // mOriginalRadioBtn
            // 
            this.mOriginalRadioBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mOriginalRadioBtn.Location = new System.Drawing.Point(112, 132);
            this.mOriginalRadioBtn.Name = "mOriginalRadioBtn";
            this.mOriginalRadioBtn.Size = new System.Drawing.Size(360, 24);
            this.mOriginalRadioBtn.TabIndex = 5;
            this.mOriginalRadioBtn.Text = "Restore items to their original locations";
            // 
            // mDesktopRadioBtn
            // 
            this.mDesktopRadioBtn.Checked = true;
            this.mDesktopRadioBtn.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mDesktopRadioBtn.Location = new System.Drawing.Point(112, 88);
            this.mDesktopRadioBtn.Name = "mDesktopRadioBtn";
            this.mDesktopRadioBtn.Size = new System.Drawing.Size(376, 24);
            this.mDesktopRadioBtn.TabIndex = 4;
            this.mDesktopRadioBtn.TabStop = true;
            this.mDesktopRadioBtn.Text = "Restore to a new folder on my Desktop";
            // 
            // RestoreDestinationSelection
            // 
            this.Controls.Add(this.mThisFolderLink);
            this.Controls.Add(this.mUserSelectRadioBtn);
            this.Controls.Add(this.mOriginalRadioBtn);
            this.Controls.Add(this.mDesktopRadioBtn);
            this.Controls.Add(this.label1);
            this.Name = "RestoreDestinationSelection";
            this.Size = new System.Drawing.Size(700, 360);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Clicking the link also selects the matching radio button, so the chosen path is the one
        /// GoNextPage uses.
        /// </summary>
        private void mThisFolderLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            mUserSelectRadioBtn.Checked = true;
            DoSelectFolder();
        }

        private void DoSelectFolder()
        {
            mFolderBrowserDialog.Description = "Select a destination folder for your restore.";
            mFolderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Desktop;

            // Reopening the browser starts at the previous choice. The path is only replaced when
            // the user presses OK.
            if( mUserSelectedRestorePath != null)
                mFolderBrowserDialog.SelectedPath = mUserSelectedRestorePath;

            DialogResult  result = mFolderBrowserDialog.ShowDialog();
            
            if( DialogResult.OK == result )
            {   
                mUserSelectedRestorePath = mFolderBrowserDialog.SelectedPath;
                mThisFolderLink.Text = mFolderBrowserDialog.SelectedPath;
            }
        }

        private bool DoRestore()
        {
            Hashtable restore_hash = (Hashtable)Frame.Tag;

            string restore_path = (string)restore_hash["destination_folder"];
            RestoreItem[] item_list = (RestoreItem[])restore_hash["restore_item_list"];
            IBackupProvider provider = (IBackupProvider)restore_hash["provider"];

            Hashtable selected_paths = new Hashtable();
            Hashtable all_target_paths = new Hashtable();

            //generate list of paths for restore.
            foreach(RestoreItem r in item_list )
            {
                RestoreItem restoreItem = new RestoreItem(r.Provider, r.Path, r.Instance);
                String target_path = null;
                // An empty destination means original locations, so drive letters stay. Otherwise
                // "C:\a" becomes "C_\a" so it can sit below the destination folder as a plain
                // subpath.
                if (restore_path == String.Empty)
                {
                    // restore to own location- no worries there.
                    target_path = restoreItem.Path;
                }
                else // will be used in destination
                    target_path = restoreItem.Path.Replace(":", "_");

                // The first item to claim a target path keeps it as is. Later items with the same
                // path get their instance id inserted before the extension.
                if (all_target_paths[target_path] == null)
                {
                    restoreItem.Path = target_path;
                    all_target_paths[restoreItem.Path] = restoreItem;
                    selected_paths[restoreItem.Path] = restoreItem;
                }
                else
                {
                    string base_path = target_path + ".";
                    string extra_path = "";

                    //converting  /foo/test.txt  ->  /foo/test.<instance id>.txt
                    int loc = target_path.LastIndexOf(".");
                    // The check is loc > 0 rather than >= 0, so a path whose only dot is at index
                    // 0 is treated as having no extension, and so is a dot in a folder name.
                    // Example: "C_\foo\test.txt" with id 7 becomes "C_\foo\test.7.txt", and with
                    // no dot "C_\a.b\test" becomes "C_\a.b\test.7".
                    if (loc > 0 && loc > target_path.LastIndexOfAny(new char[] { '\\', '/' }))
                    {
                        base_path = target_path.Substring(0, loc + 1);
                        extra_path = target_path.Substring(loc);
                    }

                    restoreItem.Path = base_path + restoreItem.Instance.InstanceID.ToString() + extra_path;

                    selected_paths[restoreItem.Path] = restoreItem;
                    all_target_paths[restoreItem.Path] = restoreItem;

                    // the item that first took this path gets its instance id
                    // added to its path as well
                    if (selected_paths[target_path] != null)
                    {
                        RestoreItem existing_item = (RestoreItem) selected_paths[target_path];
                        selected_paths.Remove(target_path);
                        existing_item.Path = base_path + existing_item.Instance.InstanceID.ToString() + extra_path;
                        selected_paths[existing_item.Path] = existing_item;
                        all_target_paths[existing_item.Path] = existing_item;
                    }
                }
            }

            // remove the duplicate base path
            string root_path = null;
            // Shrinks root_path, one backslash segment at a time, to the longest common directory
            // prefix of all selected paths. Example: "C_\a\b\x" and "C_\a\c\y" give "C_\a". A
            // root matches only up to a backslash, so "C_\ab" does not match a root of "C_\a".
            foreach (string p in selected_paths.Keys)
            {
                RestoreItem item = (RestoreItem)selected_paths[p];
                if (root_path == null)
                {
                    int loc = item.Path.LastIndexOf("\\");
                    if (loc > 0)
                        root_path = item.Path.Substring(0, loc);
                    else
                        root_path = "";
                }
                else
                {
                    while (root_path.Length > 0 && !item.Path.StartsWith(root_path + "\\"))
                    {
                        int loc = root_path.LastIndexOf("\\");
                        if (loc > 0)
                            root_path = root_path.Substring(0, loc);
                        else
                            root_path = "";
                    }
                }
            }

            // make all paths point to the correct destination
            foreach (string p in selected_paths.Keys)
            {
                RestoreItem item = (RestoreItem)selected_paths[p];
                // Only when a destination folder is set is the common root replaced by it.
                // Example: "D:\R" + "\b\x" gives "D:\R\b\x". For original locations the paths are
                // left unchanged.
                if (restore_path.Length > 0)
                {
                    item.Path = restore_path + item.Path.Substring(root_path.Length);
                    DBG.VERBOSE(item.Path);
                }
            }


            // check to see if we can successfully restore items.  If we can't fail gracefully.
            // if the user wants to fail gracefully.
            bool cancelled_from_inner_progress_bar = false;
            bool user_proceeded_to_restore = false;
            

            // Passing true asks the provider to check availability. OK on the prompt continues
            // even if the destination is still not connected, and Cancel aborts with false.
            if (provider.ReadyToProcess(true) == false)
            {
                DialogResult result = MessageBox.Show(this, "The backup destination is not available.\n Please connect the destination", "Restore - Unavailable backup destination", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);            
            
                if( result != DialogResult.OK)// user cancelled the restore
                    return false;
            }           

            //create restore command
            mRestoreCommand = new RestoreCommand(selected_paths.Values ,provider);
            // Must be subscribed before Run so that a quick Completed or Error event is not
            // missed.
            mRestoreCommand.Notify += new Tanagra.Utility.ProgressEventHandler(mRestoreCommand_Notify);

            //build ui
            mRestoreProgress = new Tanagra.BMU.RestoreProgressWindow(mRestoreCommand);

            //start scan.
            mRestoreCommand.Run();
            user_proceeded_to_restore = true;

            DialogResult dr = mRestoreProgress.ShowDialog();

            // A Cancel result counts as a user cancel only when the window reports it. A Cancel
            // caused by Notify closing the window falls through as success, unless the command
            // reported an Error.
            if (dr == DialogResult.Cancel && mRestoreProgress.GetUserCancel()) 
            {
                // user cancelled, so do cleanup, otherwise the command will do it
                cancelled_from_inner_progress_bar = true;
                // Shares the lock with mRestoreCommand_Notify, which sets mRestoreCommand to null
                // under the same lock.
                lock (this)
                {
                    //cancel the restore until the command has a chance
                    //to notify us of abort, or completion
                    if (mRestoreCommand != null)
                        mRestoreCommand.Cancel();
                    
                    //destroy progress window
                    mRestoreProgress.Dispose();

                }
             }
             else
                 mRestoreProgress.Dispose();

             if (cancelled_from_inner_progress_bar == false && user_proceeded_to_restore != false && !mRestoreFailed)
             {
                 // success!
                 return true; // all done, and no retry needed.
             }

            return false;
        }

        /// <summary>
        /// Called by the restore command. A Completed or Error event closes the modal window, so
        /// ShowDialog in DoRestore returns. The command reference is then dropped and must not be
        /// used again.
        /// </summary>
        private void mRestoreCommand_Notify(object sender, ProgressEventArgs args)
        {
            /*
             * The restore command has completed or failed;
             * close the progress window.
             **/
            if (args.Type == ProgressEventType.Completed
                || args.Type == ProgressEventType.Error)
            {
                mRestoreFailed = args.Type == ProgressEventType.Error;
                // Closed on the UI thread, inside ShowDialog, even when the command ends before
                // the window is shown.
                this.Invoke(new MethodInvoker(mRestoreProgress.Close));

                lock(this)
                {
                    //clear our restore command
                    //it's not valid once the event has been notified
                    mRestoreCommand = null;                
                }
            }
  
        }
	}   // end RestoreDestinationSelection
}
