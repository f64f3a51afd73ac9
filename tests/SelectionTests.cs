/*
 * Checks what the selection page lists for a job and how its controls change that list.
 * Wizard.Listed gives each row as name@location, joined by spaces; an older version shows "(1
 * version ago)" in place of a location. The tests cover the job's rules and rules tree, Show All,
 * the name box, deleted and unreadable versions, totals of selected rows, column sorting and the
 * /job switch.
 */
using System.Drawing;
using System.Windows.Forms;
using Tanagra.Utility;
using Xunit;

namespace Restore2.Tests
{
	public class SelectionTests
	{
		[Fact]
		public void ListsTheVersionsThatTheJobsRulesLetThrough()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				// C:\Docs and below by folder, todo.txt by its type; not C:\Docsx, the disabled
				// Photos rule, data.bin, nor the deleted notes.doc.
				Assert.Equal(@"bob.txt@C:\Docs\Letters report.txt@(1 version ago) report.txt@C:\Docs todo.txt@C:\Other", Wizard.Listed(page));
				foreach (ListViewItem item in Wizard.Get<ListView>(page, "mFileListView").Items)
				{
					// Older versions are the rows whose location column says version ago; each of
					// them is italic and blue, and every other row keeps the default window text
					// color.
					bool older = item.SubItems[1].Text.Contains("version ago");
					Assert.Equal(older, item.Font.Italic);
					Assert.Equal(older ? Color.Blue : SystemColors.WindowText, item.ForeColor);
				}
			}
		}

		[Fact]
		public void AJobWithoutEnabledRulesListsEveryFile()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				// The job then has only a disabled Photos rule, so no rule is active.
				wizard.WriteRules(Wizard.Rule("A2", "Photos", Wizard.JobId, false, @"C:\Photos"));
				RestoreSelection3 page = wizard.OpenJob();
				CheckBox showAll = Wizard.Get<CheckBox>(page, "mCheckBoxShowAll");
				// With no enabled rule, Show All is forced on and locked.
				Assert.True(showAll.Checked);
				Assert.False(showAll.Enabled);
				Assert.Equal(@"bob.txt@C:\Docs\Letters cat.jpg@C:\Photos data.bin@C:\Other old.bin@C:\Docsx report.txt@(1 version ago) report.txt@C:\Docs todo.txt@C:\Other",
					Wizard.Listed(page));

				// Show All lifts the rules, not the name box.
				Wizard.Get<TextBox>(page, "mFileNameTextBox").Text = "repo";
				Wizard.Get<Button>(page, "mSearchButton").PerformClick();
				// repo matches only report.txt, so both its versions remain.
				Assert.Equal(@"report.txt@(1 version ago) report.txt@C:\Docs", Wizard.Listed(page));
			}
		}

		[Fact]
		public void TheNameBoxListsOnlyMatchingNames()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				TextBox name = Wizard.Get<TextBox>(page, "mFileNameTextBox");
				// BOB in upper case still finds bob.txt, so the name match ignores case.
				name.Text = "BOB";
				Wizard.Get<Button>(page, "mSearchButton").PerformClick();
				Assert.Equal(@"bob.txt@C:\Docs\Letters", Wizard.Listed(page));

				name.Text = "todo";
				// Enter in the name box runs the same search as the button.
				Wizard.Call(page, "mFileNameTextBox_KeyPress", name, new KeyPressEventArgs('\r'));
				Assert.Equal(@"todo.txt@C:\Other", Wizard.Listed(page));

				name.Text = "";
				Wizard.Get<Button>(page, "mSearchButton").PerformClick();
				// An empty name brings back the four rows the rules let through.
				Assert.Equal(4, Wizard.Get<ListView>(page, "mFileListView").Items.Count);
			}
		}

		[Fact]
		public void TheRulesTreeNarrowsAndShowAllWidensTheList()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				TreeView tree = Wizard.Get<TreeView>(page, "mQuickPickListTreeView");
				// The job's single enabled rule, Documents, is the only root node; its two child
				// nodes start checked.
				Assert.Equal(1, tree.Nodes.Count);
				TreeNode documents = tree.Nodes[0];
				Assert.Equal("Documents", documents.Text);
				Assert.Equal(2, documents.Nodes.Count);
				Assert.True(documents.Nodes[0].Checked && documents.Nodes[1].Checked);

				// Without the *.txt type only the folder C:\Docs lets files through.
				foreach (TreeNode type in documents.Nodes)
					if (type.Text == "TXT Files (*.txt)")
						Uncheck(page, type);
				Wizard.Get<Button>(page, "mSearchButton").PerformClick();
				Assert.Equal(@"bob.txt@C:\Docs\Letters report.txt@(1 version ago) report.txt@C:\Docs", Wizard.Listed(page));

				// The space bar on the selected rule unchecks it and its types, as a click does.
				tree.SelectedNode = documents;
				Wizard.Call(tree, "OnKeyDown", new KeyEventArgs(Keys.Space));
				Assert.False(documents.Checked || documents.Nodes[0].Checked || documents.Nodes[1].Checked);
				Wizard.Get<Button>(page, "mSearchButton").PerformClick();
				// With every rule unchecked, the search lists nothing.
				Assert.Equal("", Wizard.Listed(page));

				Wizard.Get<CheckBox>(page, "mCheckBoxShowAll").Checked = true;
				// Show All adds the disabled Photos rule as a second node drawn in gray, and the
				// search then lists all seven files that are not deleted.
				Assert.Equal(2, tree.Nodes.Count);
				Assert.Equal(Color.Gray, tree.Nodes[1].ForeColor);
				Wizard.Get<Button>(page, "mSearchButton").PerformClick();
				Assert.Equal(7, Wizard.Get<ListView>(page, "mFileListView").Items.Count);
			}
		}

		/// <summary>
		/// As a click on the node's box does.
		/// </summary>
		private static void Uncheck(RestoreSelection3 page, TreeNode node)
		{
			Wizard.Set(page, "userInvoke", node);
			node.Checked = false;
		}

		[Fact]
		public void AVersionThatCannotBeReadIsReportedAndTheWizardGoesOn()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				// This version's name ends in ;x, where the other versions have numeric ids.
				wizard.AddFile("C/Docs/draft.txt;x", "draft", new System.DateTime(2026, 3, 5));
				RestoreSelection3 page = wizard.OpenJob();
				// The page still opens after the error.
				Assert.Same(page, wizard.Current);
				// Once for the job in the "Restore files from" list, once for the job picked.
				Assert.Equal(new object[] { "Error", "Error" }, wizard.Messages.ToArray());
			}
		}

		[Fact]
		public void AnEnabledMyComputerRuleShowsOnlyItselfAndEveryFile()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				// Both rules are enabled. The tree then shows only the My Computer rule, Show All
				// is locked, and all seven files are listed.
				wizard.WriteRules(Wizard.Rule("A1", "Documents", Wizard.JobId, true, @"C:\Docs", "*.txt") +
					Wizard.Rule("D3426A11-4DA5-43bd-946B-B66F6907C30A", "My Computer", Wizard.JobId, true, @"C:\"));
				RestoreSelection3 page = wizard.OpenJob();
				TreeView tree = Wizard.Get<TreeView>(page, "mQuickPickListTreeView");
				Assert.Equal(1, tree.Nodes.Count);
				Assert.Equal("My Computer", tree.Nodes[0].Text);
				Assert.False(Wizard.Get<CheckBox>(page, "mCheckBoxShowAll").Enabled);
				Assert.Equal(7, Wizard.Get<ListView>(page, "mFileListView").Items.Count);
			}
		}

		[Fact]
		public void ShowDeletedFilesAddsAndRemovesTheDeletedVersionsStruckOut()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				CheckBox showDeleted = Wizard.Get<CheckBox>(page, "mShowDeletedFilesCheckbox");
				// Deleted versions appear as soon as the box is checked, without a search, and are
				// drawn struck out.
				showDeleted.Checked = true;
				ListViewItem notes = null;
				foreach (ListViewItem item in Wizard.Get<ListView>(page, "mFileListView").Items)
					if (item.Text == "notes.doc")
						notes = item;
				Assert.True(notes.Font.Strikeout);

				showDeleted.Checked = false;
				Assert.DoesNotContain("notes.doc", Wizard.Listed(page));
			}
		}

		[Fact]
		public void SelectingRowsTotalsThemAndHeadersSortTheList()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				ListView files = Wizard.Get<ListView>(page, "mFileListView");
				Label total = Wizard.Get<Label>(page, "mFileSummary");
				// Select All picks the four listed rows. The totals fit Formatter.BytesToKBMBGB,
				// which rounds sizes below 1 MB up to whole KB. For 0 bytes, (0+1023)/1024 is 0,
				// giving 0 KB. Any size from 1 to 1024 bytes gives 1 KB.
				Wizard.Call(page, "mSelectAllLinkLabel_LinkClicked", null, null);
				Assert.Equal(4, files.SelectedItems.Count);
				Assert.Equal("4 files (1 KB)", total.Text);
				Wizard.Call(page, "mSelectNoneLinkLabel_LinkClicked", null, null);
				Assert.Equal(0, files.SelectedItems.Count);
				Assert.Equal("0 files (0 KB)", total.Text);
				files.Items[0].Selected = true;
				// A selection made in code updates the total only after messages are handled; one
				// file is written in the singular.
				Wizard.Pump(200);
				Assert.Equal("1 file (1 KB)", total.Text);

				// The first click sorts the location column ascending, so "(" puts the older
				// version first; the second click reverses it, and C:\Other then leads C:\Docs.
				Wizard.Call(page, "mFileListView_ColumnClick", files, new ColumnClickEventArgs(1));
				Assert.Equal("(1 version ago)", files.Items[0].SubItems[1].Text.Trim());
				Wizard.Call(page, "mFileListView_ColumnClick", files, new ColumnClickEventArgs(1));
				Assert.Equal(@"C:\Other", files.Items[0].SubItems[1].Text.Replace('/', '\\'));
			}
		}

		[Fact]
		public void TheJobSwitchSelectsThatJob()
		{
			// The /job switch carries Beta's id, so Beta is picked in the job box rather than
			// Alpha, which was added first.
			using (Wizard wizard = Wizard.WithJob("/job:B2222222-0000-4000-8000-000000000002"))
			{
				wizard.AddJob("A1111111-0000-4000-8000-000000000001", "Alpha", wizard.Root, "none");
				wizard.AddJob("B2222222-0000-4000-8000-000000000002", "Beta", wizard.Root, "none");
				wizard.Frame.Go(typeof(RestoreSelection3));
				Assert.Equal("Beta", Wizard.Get<ImageCombo>(wizard.Current, "mJobs").Text);
			}
		}
	}
}
