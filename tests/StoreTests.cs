/*
 * Checks how the wizard finds jobs and their stores. This covers the first link's job list and the
 * job folders found under a chosen backup folder. It also covers rebuilding a store's index for a
 * picked job and turning the store's versions into list rows. Choices pass from page to page
 * through AppData keys such as store_type, store_location, job_name and provider.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Tanagra.Utility;
using Xunit;

namespace Restore2.Tests
{
	public class StoreTests
	{
		[Fact]
		public void JobSelectionListsTheJobsAndNextListsTheChosenJobsFiles()
		{
			using (Wizard wizard = new Wizard())
			{
				// Neither job file has an ID.
				wizard.AddJob(null, "Docs", Path.Combine(wizard.Root, "backups"), "pc1");
				wizard.AddJob(null, "Laptop", Path.Combine(wizard.Root, "backups"), "pc2");
				wizard.AddFile("C/Docs/report.txt;1", "first draft", new System.DateTime(2026, 1, 5));
				// AddFile paths are relative to the store folder of the first job, so ../pc2
				// places plan.txt in the Laptop job's folder.
				wizard.AddFile("../pc2/C/Notes/plan.txt;1", "plan", new System.DateTime(2026, 1, 6));
				wizard.Start();
				Wizard.Call(wizard.Current, "mBackupJobRestoreLinkLabel_LinkClicked", null, null);
				JobSelection jobs = Assert.IsType<JobSelection>(wizard.Current);
				ListBox list = Wizard.Get<ListBox>(jobs, "mInstancesListBox");
				Assert.Equal(2, list.Items.Count);

				// Next with no job selected stays on the list.
				wizard.Next();
				Assert.Same(jobs, wizard.Current);

				list.SelectedIndex = list.FindStringExact("Docs");
				wizard.Next();
				Assert.Equal(@"report.txt@C:\Docs", Wizard.Listed(Assert.IsType<RestoreSelection3>(wizard.Current)));

				// Going back and picking Laptop lists that job's file alone.
				wizard.Back();
				list.SelectedIndex = list.FindStringExact("Laptop");
				wizard.Next();
				Assert.Equal(@"plan.txt@C:\Notes", Wizard.Listed(Assert.IsType<RestoreSelection3>(wizard.Current)));
			}
		}

		[Fact]
		public void JobSelection2ListsTheJobFoldersOfTheChosenFolder()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				// A folder without an index is not offered as a job, so only pc1 appears.
				Directory.CreateDirectory(Path.Combine(wizard.Root, "backups/Gartelix/no-index"));
				Wizard.Call(wizard.Current, "mDisasterRecoveryLinkLabel_LinkClicked", null, null);
				// What the folder browser's OK leaves behind.
				wizard.AppData["store_type"] = "Tanagra.HardDisk";
				wizard.AppData["store_location"] = Path.Combine(wizard.Root, "backups");
				wizard.Next();
				JobSelection2 jobs = Assert.IsType<JobSelection2>(wizard.Current);
				ListBox list = Wizard.Get<ListBox>(jobs, "mInstancesListBox");
				Assert.Equal(1, list.Items.Count);
				Assert.Equal("pc1", list.Items[0].ToString());

				wizard.Next();
				Assert.Same(jobs, wizard.Current);
				list.SelectedIndex = 0;
				wizard.Next();
				// Picking a job leads to the rebuild page and records its name under job_name.
				Assert.IsType<RebuildManifest>(wizard.Current);
				Assert.Equal("pc1", wizard.AppData["job_name"]);
			}
		}

		/// <summary>
		/// HardDisk is given the backups folder above the job folders, FileCopy the job's own
		/// folder; both must reach the same job pc1.
		/// </summary>
		[Theory]
		[InlineData("Tanagra.HardDisk", "backups")]
		[InlineData("Tanagra.FileCopy", "backups/Gartelix/pc1")]
		public void RebuildConnectsTheStoreAndShowsItsJobAndFiles(string storeType, string chosenFolder)
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				wizard.AppData["store_type"] = storeType;
				wizard.AppData["store_location"] = Path.Combine(wizard.Root, chosenFolder);
				wizard.AppData["job_name"] = "pc1";
				wizard.Frame.Go(typeof(RebuildManifest));
				Wizard.Get<Button>(wizard.Current, "mRebuildButton").PerformClick();
				// A successful rebuild leaves a provider in AppData, which the next page uses to
				// list the files.
				Assert.NotNull(wizard.AppData["provider"]);

				wizard.Next();
				RestoreSelection3 page = Assert.IsType<RestoreSelection3>(wizard.Current);
				Assert.Equal("pc1", Wizard.Get<ImageCombo>(page, "mJobs").Text);
				// A new job has no rule, so every file that is not deleted is listed.
				Assert.Equal(@"bob.txt@C:\Docs\Letters cat.jpg@C:\Photos data.bin@C:\Other old.bin@C:\Docsx report.txt@(1 version ago) report.txt@C:\Docs todo.txt@C:\Other",
					Wizard.Listed(page));
			}
		}

		[Fact]
		public void RebuildOfAStoreThatIsNotThereLeavesNoProvider()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				wizard.AppData["store_type"] = "Tanagra.HardDisk";
				wizard.AppData["store_location"] = Path.Combine(wizard.Root, "elsewhere");
				wizard.AppData["job_name"] = "pc1";
				wizard.Frame.Go(typeof(RebuildManifest));
				Wizard.Get<Button>(wizard.Current, "mRebuildButton").PerformClick();
				// A failed rebuild adds no provider key at all, and Next then stays on the rebuild
				// page.
				Assert.False(wizard.AppData.ContainsKey("provider"));
				Assert.Equal("Rebuild index failed. Check the backup location and try again.", Wizard.Get<Label>(wizard.Current, "mStatusLabel").Text);
				wizard.Next();
				Assert.IsType<RebuildManifest>(wizard.Current);
			}
		}

		[Fact]
		public void TheStoreListsDrivesOnlyAndVersionsNewestFirst()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				Wizard.Get<CheckBox>(page, "mCheckBoxShowAll").Checked = true;
				Wizard.Get<CheckBox>(page, "mShowDeletedFilesCheckbox").Checked = true;
				ListView files = Wizard.Get<ListView>(page, "mFileListView");
				// Nothing outside the drive folder C is listed (the Gartelix metadata folder here).
				Assert.DoesNotContain("meta.txt", Wizard.Listed(page));
				Assert.Contains(@"notes.doc@C:\Docs", Wizard.Listed(page));

				ArrayList report = new ArrayList();
				foreach (ListViewItem item in files.Items)
					if (item.Text == "report.txt")
						report.Add(item);
				// ByLocation puts C:\Docs ahead of "(1 version ago)", because C comes after ( in
				// ordinal order and the sort is descending.
				report.Sort(new ByLocation());
				Assert.Equal(@"C:\Docs", ((ListViewItem)report[0]).SubItems[1].Text);
				// The current row carries the later time and the older row the earlier one, so the
				// store lists versions newest first.
				Assert.Equal(new System.DateTime(2026, 2, 5).ToString(), ((ListViewItem)report[0]).SubItems[3].Text);
				Assert.Equal(new System.DateTime(2026, 1, 5).ToString(), ((ListViewItem)report[1]).SubItems[3].Text);
			}
		}

		/// <summary>
		/// Orders rows by their location column, in descending ordinal order.
		/// </summary>
		private class ByLocation : IComparer
		{
			public int Compare(object x, object y)
			{
				return -string.CompareOrdinal(((ListViewItem)x).SubItems[1].Text, ((ListViewItem)y).SubItems[1].Text);
			}
		}
	}
}
