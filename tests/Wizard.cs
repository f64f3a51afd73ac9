/*
 * Builds a scratch backup store, job instance files and a rules file, then starts the program's
 * wizard window and drives it from tests by clicking its buttons and by reading fields and calling
 * methods of its pages through reflection. WithJob writes the job, the files and the rules before
 * calling Start. A Windows Forms timer, started in the constructor, closes message boxes and
 * dialog forms and records their captions, so modal prompts do not stall a test. Dispose stops the
 * timer, closes the window, drops the remoting channel and deletes everything the fixture created.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Windows.Forms.Navigation;
using Restore2;
using Tanagra.Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Restore2.Tests
{
	/// <summary>
	/// The wizard's window as Program starts it, with a backup store, job files and rules to read, and
	/// a timer that answers message boxes and dismisses folder browsers (their captions are kept in
	/// Messages).
	/// </summary>
	public class Wizard : IDisposable
	{
		public const string JobId = "7D1A3C55-0B2E-4C1F-9E8D-1234567890AB";
		public const string HardDiskTypeId = "4F1B8E2A-7C3D-4E59-9A61-2B7D0C8E5F13";

		/// <summary>
		/// The GUID in "N" format is 32 hex digits without hyphens, which gives each fixture its
		/// own folder; Dispose removes it.
		/// </summary>
		public readonly string Root = Path.Combine(Path.GetTempPath(), "restore2-" + Guid.NewGuid().ToString("N"));
		public readonly Hashtable AppData = new Hashtable();
		public readonly ArrayList Messages = new ArrayList();
		public Form Window;
		public Frame Frame;
		/// <summary>
		/// This timer raises Tick on the UI thread only while messages are processed, which is why
		/// Pump calls DoEvents.
		/// </summary>
		private System.Windows.Forms.Timer mAnswer = new System.Windows.Forms.Timer();

		public static string Instances
		{
			get { return Path.Combine(ConfigManager.Instance.InstallDir, "instances"); }
		}

		public static string Desktop
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.Desktop); }
		}

		public string Store
		{
			// Matches the dest (Root/backups) and usermachine (pc1) that WithJob passes to AddJob.
			get { return Path.Combine(Root, "backups/Gartelix/pc1"); }
		}

		/// <summary>
		/// One job, "Docs", whose store holds two versions of report.txt, a deleted notes.doc, files in
		/// other folders, and the index file; rule Documents (C:\Docs, *.txt and *.doc) is enabled,
		/// Photos is not.
		/// </summary>
		public static Wizard WithJob(params string[] args)
		{
			Wizard wizard = new Wizard();
			wizard.AddJob(JobId, "Docs", Path.Combine(wizard.Root, "backups"), "pc1");
			wizard.AddFile("C/Docs/report.txt;1", "first draft", new DateTime(2026, 1, 5));
			wizard.AddFile("C/Docs/report.txt;2", "second draft", new DateTime(2026, 2, 5));
			wizard.AddFile("C/Docs/notes.doc;1;deleted", "notes", new DateTime(2026, 3, 1));
			wizard.AddFile("C/Docs/Letters/bob.txt;3", "dear bob", new DateTime(2026, 3, 2));
			wizard.AddFile("C/Photos/cat.jpg;2", "jpg", new DateTime(2026, 3, 3));
			wizard.AddFile("C/Other/todo.txt;1", "todo", new DateTime(2026, 3, 4));
			wizard.AddFile("C/Other/data.bin;1", "bin", new DateTime(2026, 3, 4));
			wizard.AddFile("C/Docsx/old.bin;1", "old", new DateTime(2026, 3, 4));
			wizard.AddFile("Gartelix/meta.txt;1", "metadata", new DateTime(2026, 3, 4));
			wizard.AddFile("DataClad.ProcessingRules.mda", "", new DateTime(2026, 3, 4));
			wizard.WriteRules(Rule("A1", "Documents", JobId, true, @"C:\Docs", "*.txt", "*.doc") + Rule("A2", "Photos", JobId, false, @"C:\Photos"));
			wizard.Start(args);
			return wizard;
		}

		public Wizard()
		{
			// Creates a Desktop folder under HOME, so that directory exists when Dispose looks for
			// "Restored Items*" folders.
			Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Desktop"));
			// Clears jobs left by earlier tests, so the wizard lists only the jobs this test
			// writes.
			if (Directory.Exists(Instances))
				Directory.Delete(Instances, true);
			Directory.CreateDirectory(Instances);
			// Writes an empty <ProcessingRules/> list, so rules from an earlier test do not carry
			// over.
			WriteRules("");
			mAnswer.Interval = 100;
			mAnswer.Tick += new EventHandler(Answer);
			mAnswer.Start();
		}

		public void Start(params string[] args)
		{
			// The parsed arguments must be in AppData before CreateWindow receives it.
			AppData[CommandSwitch.Arguments] = new ArgumentsParser(args);
			Window = Program.CreateWindow(AppData);
			Window.Show();
			// Assumes the first control is the Frame; Click treats the second control as the
			// button panel.
			Frame = (Frame)Window.Controls[0];
		}

		public Page Current
		{
			get { return Frame.Current; }
		}

		/// <summary>
		/// A null id leaves the ID setting out.
		/// </summary>
		public void AddJob(string id, string userName, string dest, string userMachine)
		{
			// With a null id the file is named after userName, e.g. AddJob(null, "Docs", ...)
			// writes Docs.xml; string.Format ignores the unused id argument.
			File.WriteAllText(Path.Combine(Instances, (id ?? userName) + ".xml"), string.Format(
				"<Controller><Section name=\"Instance\">" + (id == null ? "" : "<Setting name=\"ID\" value=\"{0}\"/>") +
				"<Setting name=\"User Name\" value=\"{1}\"/><Setting name=\"Name\" value=\"Tanagra.HardDisk\"/>" +
				"<Setting name=\"ProviderTypeID\" value=\"{2}\"/></Section><Section name=\"ProviderSettings\">" +
				"<Setting name=\"dest\" value=\"{3}\"/><Setting name=\"usermachine\" value=\"{4}\"/></Section></Controller>",
				id, userName, HardDiskTypeId, dest, userMachine));
		}

		public string AddFile(string relativePath, string content, DateTime lastWrite)
		{
			string path = Path.Combine(Store, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
			// WriteAllText sets the write time to now, so the given time must be set after it.
			File.SetLastWriteTime(path, lastWrite);
			return path;
		}

		/// <summary>
		/// Rule("A2", "Photos", JobId, false, @"C:\Photos") yields Enabled false, an empty
		/// &lt;FileTypes&gt; element and a path that includes subfolders; any number of rule
		/// strings can be concatenated for WriteRules.
		/// </summary>
		public static string Rule(string id, string description, string providerId, bool enabled, string path, params string[] types)
		{
			string filters = "";
			foreach (string type in types)
				filters += "<Type>" + type + "</Type>";
			return string.Format("<ProcessingRule><ID>{0}</ID><Description>{1}</Description><ProviderID>{2}</ProviderID>" +
				"<Action>Include</Action><Enabled>{3}</Enabled><Path subfolders=\"true\">{4}</Path>" +
				"<Filters><FileTypes>{5}</FileTypes></Filters></ProcessingRule>",
				id, description, providerId, enabled ? "true" : "false", path, filters);
		}

		public void WriteRules(string rules)
		{
			string file = ConfigManager.Instance.AppDataPath("BackupRules.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, "<ProcessingRules>" + rules + "</ProcessingRules>");
		}

		public void Next()
		{
			Click("Next >");
		}

		public void Back()
		{
			Click("< Back");
		}

		public void Click(string button)
		{
			// Clicks every button whose text matches; if none matches, nothing is clicked, but the
			// 200 ms pump still runs.
			foreach (Control control in Window.Controls[1].Controls)
				if (control.Text == button)
					((Button)control).PerformClick();
			Pump(200);
		}

		/// <summary>
		/// Goes Home, first link, Next: the job's files on RestoreSelection3.
		/// </summary>
		public RestoreSelection3 OpenJob()
		{
			// Invokes the page's private link handler directly, with null sender and event
			// arguments.
			Call(Current, "mBackupJobRestoreLinkLabel_LinkClicked", null, null);
			Get<ListBox>(Current, "mInstancesListBox").SelectedIndex = 0;
			Next();
			return (RestoreSelection3)Current;
		}

		public static void Pump(int milliseconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// Processes pending messages every 10 ms until the time runs out, e.g. about 20 rounds
			// for Pump(200), so timer ticks and page changes happen.
			while (watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static T Get<T>(object page, string field)
		{
			// Looks only at non-public instance fields of the runtime type; a misspelled name
			// makes GetField return null and the call then throws.
			return (T)page.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
		}

		public static void Set(object page, string field, object value)
		{
			page.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, value);
		}

		public static object Call(object page, string method, params object[] args)
		{
			// After the call, pumps for 100 ms so that any dialogs or page changes it causes are
			// handled before the caller continues.
			object result = page.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, args);
			Pump(100);
			return result;
		}

		/// <summary>
		/// The Name column of the rows RestoreSelection3 lists, with their Location.
		/// </summary>
		public static string Listed(RestoreSelection3 page)
		{
			ArrayList rows = new ArrayList();
			foreach (ListViewItem item in Get<ListView>(page, "mFileListView").Items)
				rows.Add(item.SubItems[0].Text + "@" + item.SubItems[1].Text.Trim().Replace('/', '\\'));
			rows.Sort();
			return string.Join(" ", (string[])rows.ToArray(typeof(string)));
		}

		private void Answer(object sender, EventArgs e)
		{
			// Copies OpenForms first, because closing a form removes it from the collection that
			// is being enumerated.
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				// Matches by type name only, so every form of those two types is closed, whatever
				// its caption.
				if (form.GetType().Name == "MessageBoxForm" || form.GetType().Name == "DialogForm")
				{
					Messages.Add(form.Text);
					form.Close();
				}
			}
		}

		public void Dispose()
		{
			mAnswer.Stop();
			if (Window != null)
				Window.Dispose();
			// Removes the channel registered under that name, so it does not carry over to the
			// next test.
			IChannel channel = ChannelServices.GetChannel("Gartelix_Restore");
			if (channel != null)
				ChannelServices.UnregisterChannel(channel);
			Directory.Delete(Instances, true);
			foreach (string restored in Directory.GetDirectories(Desktop, "Restored Items*"))
				Directory.Delete(restored, true);
			if (Directory.Exists(Root))
				Directory.Delete(Root, true);
		}
	}
}
