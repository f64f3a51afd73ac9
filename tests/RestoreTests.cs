/*
 * Runs whole restores through the wizard and checks the files written to disk. It covers three
 * destinations: a new folder on the Desktop, the original locations, and a chosen folder. It also
 * covers the separate destination page, cancelling mid-restore, files that fail and a store that
 * has vanished. Each test picks rows with Select and presses Next. It then inspects the current
 * page, the messages shown and the files under the wizard's root folder.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Tanagra.DataClad.Providers;
using Xunit;

namespace Restore2.Tests
{
	public class RestoreTests
	{
		/// <summary>
		/// Walks every row of the file list and selects a row only if its text is among names, so
		/// rows selected before are cleared as well.
		/// </summary>
		private static void Select(RestoreSelection3 page, params string[] names)
		{
			foreach (ListViewItem item in Wizard.Get<ListView>(page, "mFileListView").Items)
				item.Selected = Array.IndexOf(names, item.Text) >= 0;
		}

		[Fact]
		public void NextWithNothingSelectedSaysSoAndStays()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				wizard.Next();
				Assert.Same(page, wizard.Current);
				Assert.Equal(new object[] { "No Items Selected" }, wizard.Messages.ToArray());
			}
		}

		[Fact]
		public void TheDesktopRestoreWritesEachVersionIntoANewFolder()
		{
			// The first restore goes to this folder; the second, after Back, goes to the same name
			// with .1 appended, so the earlier output is not overwritten.
			string folder = Path.Combine(Wizard.Desktop, "Restored Items");
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				Select(page, "report.txt", "bob.txt");
				wizard.Next();
				RestoreComplete complete = Assert.IsType<RestoreComplete>(wizard.Current);
				Assert.Equal("Your files have been restored to '" + folder + "'.", Wizard.Get<LinkLabel>(complete, "linkLabel1").Text);
				Assert.Equal("All files were restored successfully!", Wizard.Get<Label>(complete, "mRestoreErrorsLabel").Text);

				// Both versions of report.txt land, each named with its instance id.
				string docs = Path.Combine(folder, "C_/Docs");
				// The drive C: becomes a folder C_, and each version's instance id goes before the
				// extension, so version 1 of report.txt becomes report.1.txt.
				Assert.Equal("first draft", File.ReadAllText(Path.Combine(docs, "report.1.txt")));
				// The restored copy keeps the last write time that AddFile gave the stored
				// version.
				Assert.Equal(new DateTime(2026, 1, 5), File.GetLastWriteTime(Path.Combine(docs, "report.1.txt")));
				Assert.Equal("second draft", File.ReadAllText(Path.Combine(docs, "report.2.txt")));
				Assert.Equal("dear bob", File.ReadAllText(Path.Combine(docs, "Letters/bob.txt")));

				wizard.Back();
				Assert.Same(page, wizard.Current);
				Select(page, "todo.txt");
				wizard.Next();
				Assert.Equal("todo", File.ReadAllText(Path.Combine(folder + ".1", "C_/Other/todo.txt")));
			}
		}

		[Fact]
		public void TheOriginalLocationRestoreWritesWhereTheStoreSaysTheFilesCameFrom()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				// The file came from C:<Root>\Home\plan.txt, which is <Root>/Home/plan.txt here.
				wizard.AddFile("C" + wizard.Root + "/Home/plan.txt;7", "plan", new DateTime(2026, 4, 1));
				RestoreSelection3 page = wizard.OpenJob();
				// Show All and a fresh search list files regardless of the job's rules before
				// plan.txt is picked.
				Wizard.Get<CheckBox>(page, "mCheckBoxShowAll").Checked = true;
				Wizard.Get<Button>(page, "mSearchButton").PerformClick();
				Select(page, "plan.txt");
				Wizard.Get<RadioButton>(page, "mOriginalRadioBtn").Checked = true;
				wizard.Next();
				Assert.Equal("plan", File.ReadAllText(Path.Combine(wizard.Root, "Home/plan.txt")));
				Assert.Equal("Your files have been restored to their original locations.", Wizard.Get<LinkLabel>(wizard.Current, "linkLabel1").Text);
			}
		}

		[Fact]
		public void TheFolderRestoreWritesBelowTheChosenFolder()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				Select(page, "bob.txt");
				Wizard.Get<RadioButton>(page, "mUserSelectRadioBtn").Checked = true;
				// No folder yet: Next opens the folder browser, and dismissing it stays.
				wizard.Next();
				Assert.Same(page, wizard.Current);
				// Dismissing the browser leaves exactly one message; its text is not checked.
				Assert.Equal(1, wizard.Messages.Count);

				// What the folder browser's OK leaves behind.
				Wizard.Set(page, "mUserSelectedRestorePath", Path.Combine(wizard.Root, "chosen"));
				wizard.Next();
				// The chosen-folder restore from the selection page keeps the whole original path
				// below the folder, with the drive written as C_.
				Assert.Equal("dear bob", File.ReadAllText(Path.Combine(wizard.Root, "chosen/C_/Docs/Letters/bob.txt")));
			}
		}

		[Fact]
		public void TheDestinationPageWritesBelowTheChosenFolderFromTheCommonRoot()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				Wizard.Get<CheckBox>(page, "mCheckBoxShowAll").Checked = true;
				Wizard.Get<Button>(page, "mSearchButton").PerformClick();
				// Maps each listed name to the RestoreItem in its Tag, so the items can be rebuilt
				// with the same provider and instance.
				Hashtable byName = new Hashtable();
				foreach (ListViewItem item in Wizard.Get<ListView>(page, "mFileListView").Items)
					byName[item.Text] = item.Tag;
				// With backslashes between folders, as the store's paths have them on Windows.
				ArrayList items = new ArrayList();
				foreach (string name in new string[] { "old.bin", "bob.txt" })
				{
					RestoreItem listed = (RestoreItem)byName[name];
					// Same provider and instance as the listed item, but with every forward slash
					// in the path turned into a backslash.
					items.Add(new RestoreItem(listed.Provider, listed.Path.Replace('/', '\\'), listed.Instance));
				}
				// The destination page takes its items from the shared table under
				// restore_item_list, so the test goes there directly without the selection page's
				// Next.
				wizard.AppData["restore_item_list"] = (RestoreItem[])items.ToArray(typeof(RestoreItem));
				wizard.Frame.Go(typeof(RestoreDestinationSelection));
				Wizard.Get<RadioButton>(wizard.Current, "mUserSelectRadioBtn").Checked = true;
				Wizard.Set(wizard.Current, "mUserSelectedRestorePath", Path.Combine(wizard.Root, "chosen"));
				wizard.Next();
				Assert.IsType<RestoreComplete>(wizard.Current);
				// C:\Docsx is not below C:\Docs\Letters nor C:\Docs, so the common root is C:.
				Assert.Equal("dear bob", File.ReadAllText(Path.Combine(wizard.Root, "chosen/Docs/Letters/bob.txt")));
				// Paths are kept only below the common root C:, so C:\Docsx\old.bin becomes
				// Docsx/old.bin and no C_ folder appears, unlike the folder restore from the
				// selection page.
				Assert.Equal("old", File.ReadAllText(Path.Combine(wizard.Root, "chosen/Docsx/old.bin")));
			}
		}

		[Fact]
		public void CancelInTheProgressWindowStopsTheRestoreAndStays()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				// Reading this version waits until something writes to the pipe.
				string pipe = Path.Combine(wizard.Store, "C/Docs/pipe.txt;9");
				// mkfifo turns that version's file into a named pipe, so this test needs that
				// command on the machine.
				Process.Start("mkfifo", "\"" + pipe + "\"").WaitForExit();
				RestoreSelection3 page = wizard.OpenJob();
				Select(page, "pipe.txt", "bob.txt", "todo.txt");
				Wizard.Get<RadioButton>(page, "mUserSelectRadioBtn").Checked = true;
				Wizard.Set(page, "mUserSelectedRestorePath", Path.Combine(wizard.Root, "chosen"));

				// Ends up holding the text of the last Label seen in the progress window on any
				// tick.
				string progress = null;
				// A Windows Forms timer ticks through the message loop on this thread; every 300
				// ms it reads the open RestoreProgressWindow's label and presses its Cancel
				// button.
				Timer cancel = new Timer();
				cancel.Interval = 300;
				cancel.Tick += delegate
				{
					// OpenForms is copied first because pressing Cancel can close a form and
					// change the collection while it is being walked.
					foreach (Form form in new ArrayList(Application.OpenForms))
						if (form is Tanagra.BMU.RestoreProgressWindow)
							foreach (Control control in form.Controls)
								if (control is Label)
									progress = control.Text;
								else if (control.Text == "Cancel")
									((Button)control).PerformClick();
				};
				cancel.Start();
				wizard.Next();
				// Stopped at once so that no later tick presses a Cancel button after the restore
				// is over.
				cancel.Stop();
				Assert.Same(page, wizard.Current);
				// The label read says Restoring and ends with pipe.txt, which shows that Cancel
				// came while that file's read was blocked.
				Assert.StartsWith("Restoring ", progress);
				Assert.EndsWith("pipe.txt", progress);

				// Opening the pipe's other end lets the waiting read go on; a write could fault once it is done.
				File.OpenWrite(pipe).Close();
				// Gives the wizard time to finish the read and close down before the folder is
				// counted.
				Wizard.Pump(500);
				// Of the three selected files, exactly one is below the chosen folder, so the
				// cancel stopped the rest.
				Assert.Equal(1, Directory.GetFiles(Path.Combine(wizard.Root, "chosen"), "*", SearchOption.AllDirectories).Length);
			}
		}

		[Fact]
		public void FilesThatFailAreListedWithTheirError()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				Select(page, "bob.txt", "todo.txt");
				File.Delete(Path.Combine(wizard.Store, "C/Other/todo.txt;1"));
				wizard.Next();

				RestoreComplete complete = Assert.IsType<RestoreComplete>(wizard.Current);
				ListView errors = Wizard.Get<ListView>(complete, "mRestoreErrorsList");
				// Only the failing file is listed: the first column holds its path and the second
				// its ResultCode name.
				Assert.Equal(1, errors.Items.Count);
				Assert.EndsWith("todo.txt", errors.Items[0].Text);
				Assert.Equal(ResultCode.FAILED.ToString(), errors.Items[0].SubItems[1].Text);
				errors.Items[0].Selected = true;
				// The details box is filled from the selection change only once pending messages
				// are handled, hence the pump.
				Wizard.Pump(100);
				Assert.Contains("todo.txt", Wizard.Get<TextBox>(complete, "mErrorDetails").Text);
			}
		}

		[Fact]
		public void AStoreThatIsGoneSaysTheDestinationIsNotAvailable()
		{
			using (Wizard wizard = Wizard.WithJob())
			{
				RestoreSelection3 page = wizard.OpenJob();
				Select(page, "bob.txt");
				// The store is removed after the rows were listed, so the restore has nothing to
				// read from and must stop before any file is written.
				Directory.Delete(wizard.Store, true);
				Wizard.Get<RadioButton>(page, "mOriginalRadioBtn").Checked = true;
				wizard.Next();
				Assert.Same(page, wizard.Current);
				Assert.Equal(new object[] { "Restore - Unavailable backup destination" }, wizard.Messages.ToArray());
			}
		}
	}
}
