/*
 * Shows where restored files went and lists those that failed. On entry it reads
 * "destination_folder" and "restore_errors" from the Hashtable shared through Frame.Tag. An empty
 * destination gives a plain sentence. Otherwise the quoted path is a link that opens the folder in
 * Explorer through ShellExecute. Each error becomes a row holding file, result and message;
 * hovering shows the file or result as a tooltip, and selecting a row puts its message in the text
 * box. Next exits the application, and Go is overridden so that any navigation from here goes to
 * RestoreSelection3.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

using Microsoft.Windows.Forms.Navigation;
using System.IO;
using System.Windows.Forms;
using Tanagra.DataClad;
using Tanagra.Utility;
using Tanagra.DataClad.Providers;

namespace Restore2
{
	/// <summary>
	/// Summary description for RestoreComplete.
	/// </summary>
	public class RestoreComplete : Microsoft.Windows.Forms.Navigation.Page
	{
		/// <summary>
		/// Win32 show command passed as nShowCmd, so the Explorer window opens at its normal size
		/// and position.
		/// </summary>
		private const int SW_SHOWNORMAL = 1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.ListView mRestoreErrorsList;
		private System.Windows.Forms.Label mRestoreErrorsLabel;
		private System.Windows.Forms.ColumnHeader FileColumn;
		private System.Windows.Forms.ColumnHeader ErrorColumn;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.TextBox mErrorDetails;
		private System.ComponentModel.IContainer components;


		/// <summary>
		/// With the default ANSI marshalling, the runtime binds this declaration to the ANSI
		/// ShellExecute export.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "ShellExecute")]
		public static extern Int32 ShellExecuteA(Int32 hwnd, string lpOperation, string lpFile, string lpParameters,  string lpDirectory, Int32 nShowCmd);

		public RestoreComplete()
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
				if (components != null)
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
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.mRestoreErrorsList = new System.Windows.Forms.ListView();
			this.FileColumn = new System.Windows.Forms.ColumnHeader();
			this.ErrorColumn = new System.Windows.Forms.ColumnHeader();
			this.mRestoreErrorsLabel = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.mErrorDetails = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.label1.Location = new System.Drawing.Point(72, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(464, 32);
			this.label1.TabIndex = 3;
			this.label1.Text = "Restore Complete";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.linkLabel1.Location = new System.Drawing.Point(72, 56);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(624, 80);
			this.linkLabel1.TabIndex = 5;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Your files have been restored to %1.";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// mRestoreErrorsList
			// 
			this.mRestoreErrorsList.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.mRestoreErrorsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.FileColumn,
																							  this.ErrorColumn});
			this.mRestoreErrorsList.FullRowSelect = true;
			this.mRestoreErrorsList.Location = new System.Drawing.Point(72, 176);
			this.mRestoreErrorsList.MultiSelect = false;
			this.mRestoreErrorsList.Name = "mRestoreErrorsList";
			this.mRestoreErrorsList.Size = new System.Drawing.Size(632, 136);
			this.mRestoreErrorsList.TabIndex = 6;
			this.mRestoreErrorsList.View = System.Windows.Forms.View.Details;
			this.mRestoreErrorsList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mRestoreErrorsList_MouseMove);
			this.mRestoreErrorsList.SelectedIndexChanged += new System.EventHandler(this.mRestoreErrorsList_SelectedIndexChanged);
			// 
			// FileColumn
			// 
			this.FileColumn.Text = "File";
			this.FileColumn.Width = 400;
			// 
			// ErrorColumn
			// 
			this.ErrorColumn.Text = "Error";
			this.ErrorColumn.Width = 300;
			// 
			// mRestoreErrorsLabel
			// 
			this.mRestoreErrorsLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.mRestoreErrorsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
			this.mRestoreErrorsLabel.Location = new System.Drawing.Point(72, 152);
			this.mRestoreErrorsLabel.Name = "mRestoreErrorsLabel";
			this.mRestoreErrorsLabel.Size = new System.Drawing.Size(640, 24);
			this.mRestoreErrorsLabel.TabIndex = 7;
			this.mRestoreErrorsLabel.Text = "Gartelix was unable to restore the following files:";
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 5000;
			this.toolTip1.InitialDelay = 1000;
			this.toolTip1.ReshowDelay = 500;
			// 
			// mErrorDetails
			// 
			this.mErrorDetails.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.mErrorDetails.Location = new System.Drawing.Point(72, 320);
			this.mErrorDetails.Multiline = true;
			this.mErrorDetails.Name = "mErrorDetails";
			this.mErrorDetails.ReadOnly = true;
			this.mErrorDetails.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
			this.mErrorDetails.Size = new System.Drawing.Size(632, 88);
			this.mErrorDetails.TabIndex = 8;
			this.mErrorDetails.Text = "";
			// 
			// RestoreComplete
			// 
			this.Controls.Add(this.mErrorDetails);
			this.Controls.Add(this.mRestoreErrorsLabel);
			this.Controls.Add(this.mRestoreErrorsList);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.label1);
			this.Name = "RestoreComplete";
			this.Size = new System.Drawing.Size(740, 410);
			this.PageEnter += new Microsoft.Windows.Forms.Navigation.PageEventHandler(this.RestoreComplete_PageEnter);
			this.ResumeLayout(false);

		}
		#endregion

		public override bool GoNextPage()
		{
			// Next ends the whole application instead of moving to another page.
			Application.Exit();
			return true;

		}

		/// <summary>
		/// The page argument is ignored; every Go call on this page lands on RestoreSelection3.
		/// </summary>
		public override void Go(Page page)
		{
			// go back to the beginning
			Frame.Go(typeof(RestoreSelection3));
		}

		private void RestoreComplete_PageEnter(object sender, Microsoft.Windows.Forms.Navigation.PageEventArgs e)
		{
			Hashtable appData = (Hashtable)Frame.Tag;
			string path = (string)appData["destination_folder"];
			string s;
			if (path.Length == 0)
			{
				// restored to original location
				linkLabel1.Text = "Your files have been restored to their original locations.";
				// A zero-length area at the end of the text means no part of the sentence acts as
				// a link.
				linkLabel1.LinkArea = new LinkArea(linkLabel1.Text.Length, linkLabel1.Text.Length);
			}
			else
			{
				s = string.Format("Your files have been restored to '{0}'.", path);
				
				// The link covers the quoted path, the closing quote and the period. For path
				// "C:\R" (length 4), s has length 40 and the area is its last 7 characters, from
				// 33, the opening quote.
				linkLabel1.LinkArea = new LinkArea(s.Length-(path.Length+3), path.Length+3);
				
				linkLabel1.Text = s;
			}

			// Clearing the rows and details first stops a repeat visit from showing the errors of
			// an earlier restore.
			mRestoreErrorsList.Items.Clear();
			mErrorDetails.Text = "";
			
			ArrayList restoreErrors = (ArrayList)appData["restore_errors"];
			// A missing list and an empty list both count as full success, and the list and
			// details box are hidden.
			if (restoreErrors == null || restoreErrors.Count == 0)
			{
				
				mRestoreErrorsList.Visible = false;
				mErrorDetails.Visible = false;
				mRestoreErrorsLabel.Text = "All files were restored successfully!";
			}
			else
			{
				
				mRestoreErrorsList.Visible = true;
				mErrorDetails.Visible = true;
				mRestoreErrorsLabel.Text = "Gartelix was unable to restore the following files (select a file in the list to see the error details):";
				
				foreach (ProviderEventArgs restoreError in restoreErrors)
				{
					ListViewItem item = new ListViewItem(restoreError.File);
					item.SubItems.Add($"{restoreError.Result}");
					// This third subitem has no column, so it is not drawn in the list; it only
					// feeds the details box when the row is selected.
					item.SubItems.Add($"{restoreError.Message}");
					mRestoreErrorsList.Items.Add(item);
				}
			}

		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Hashtable appData = (Hashtable)Frame.Tag;
			string path = (string)appData["destination_folder"];
			if (path.Length != 0 || linkLabel1.Enabled)
			{
				// A window handle of 0 opens the folder with no owner window.
				ShellExecuteA(0, "explore", path, null, null, SW_SHOWNORMAL);
			}
		}

		private void mRestoreErrorsList_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListView listView = (ListView)sender;

			//get the item under the mouse 
			ListViewItem item = listView.GetItemAt(e.X, e.Y);
			if (item != null)
			{
				// if the error column is under the mouse, display the error
				// column's text in the tool tip.  Otherwise, display the
				// file column's text.
				if (e.X > mRestoreErrorsList.Columns[0].Width)
					toolTip1.SetToolTip(mRestoreErrorsList, item.SubItems[1].Text);
				else
					toolTip1.SetToolTip(mRestoreErrorsList, item.SubItems[0].Text);
			
			}
			else
			{
				// Setting an empty tip keeps the last row's text from showing over the blank area.
				toolTip1.SetToolTip(mRestoreErrorsList, "");
			}
		}

		private void mRestoreErrorsList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListView listView = (ListView)sender;

			if (listView.SelectedItems.Count > 0)
			{
				// MultiSelect is off, so at most one row is selected, and its hidden third subitem
				// holds the message.
				mErrorDetails.Text = listView.SelectedItems[0].SubItems[2].Text;
			}
			else
			{
				mErrorDetails.Text = "";
			}
		}
	}
}
