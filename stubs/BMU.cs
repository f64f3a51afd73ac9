// Stand-in for the backup product's Tanagra.BMU libraries: the restore command, the progress windows
// and the icon lists of the restore pages (blank placeholder icons).
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Tanagra.DataClad;
using Tanagra.DataClad.DataAccess;
using Tanagra.DataClad.Providers;
using Tanagra.Utility;

namespace Tanagra.BMU
{
	public class IconImageHelper
	{
		public static readonly IconImageHelper Instance = new IconImageHelper();

		private static string[] sProviders = { "Tanagra.HardDisk", "Tanagra.FileCopy" };

		public ImageList ImageIconRule()
		{
			return BlankIcons();
		}

		public ImageList ImageIconProvider()
		{
			return BlankIcons();
		}

		private static ImageList BlankIcons()
		{
			ImageList icons = new ImageList();
			Bitmap blank = new Bitmap(16, 16);
			for (int i = 0; i < 17; i++)
				icons.Images.Add(blank);
			return icons;
		}

		/// <summary>
		/// A built-in rule's icon: its place among the built-in rules.
		/// </summary>
		public int GetRuleIndex(string ruleId)
		{
			ProcessingRules defaults = ProcessingRulesHelper.GetDefaultRule(null);
			for (int i = 0; i < defaults.ProcessingRule.Rows.Count; i++)
				if (string.Compare(((ProcessingRules.ProcessingRuleRow)defaults.ProcessingRule.Rows[i]).ID, ruleId, true) == 0)
					return i;
			return 0;
		}

		public int GetProviderIndex(string providerName)
		{
			return Array.IndexOf(sProviders, providerName) + 1;
		}

		/// <summary>
		/// True for a path on a drive letter, false for a network path.
		/// </summary>
		public bool IsLocalDrive(string path)
		{
			path = Environment.ExpandEnvironmentVariables(path);
			return path.Length > 1 && path[1] == ':';
		}
	}

	/// <summary>
	/// Shows a restore command's progress; Cancel stops the command.
	/// </summary>
	public class RestoreProgressWindow : Tools.ProgressWindow
	{
		private BusinessLogic.RestoreCommand mCommand;

		public RestoreProgressWindow(BusinessLogic.RestoreCommand command)
		{
			mCommand = command;
			Text = "Restoring";
			command.Notify += new ProgressEventHandler(command_Notify);
		}

		public bool GetUserCancel()
		{
			return IsAborting;
		}

		protected override void OnCancel()
		{
			base.OnCancel();
			mCommand.Cancel();
			DialogResult = DialogResult.Cancel;
		}

		private void command_Notify(object sender, ProgressEventArgs args)
		{
			if (args.Type != ProgressEventType.Progress)
			{
				End();
				return;
			}
			Begin(0, args.Maximum);
			SetText("Restoring " + args.Text);
			StepTo(args.Value);
		}
	}
}

namespace Tanagra.BMU.BusinessLogic
{
	/// <summary>
	/// Restores each item's version to item.Path on a thread of its own.
	/// </summary>
	public class RestoreCommand
	{
		private ICollection mItems;
		private IBackupProvider mProvider;
		private volatile bool mCancel = false;

		public event ProgressEventHandler Notify;

		public RestoreCommand(ICollection items, IBackupProvider provider)
		{
			mItems = items;
			mProvider = provider;
		}

		public void Run()
		{
			Thread thread = new Thread(new ThreadStart(Restore));
			thread.IsBackground = true;
			thread.Start();
		}

		public void Cancel()
		{
			mCancel = true;
		}

		private void Restore()
		{
			int done = 0;
			foreach (RestoreItem item in mItems)
			{
				if (mCancel)
					break;
				Raise(new ProgressEventArgs(ProgressEventType.Progress, item.Path, done++, mItems.Count));
				mProvider.Restore(item, LocalPath(item.Path));
			}
			Raise(new ProgressEventArgs(mCancel ? ProgressEventType.CANCEL : ProgressEventType.COMPLETE, null, done, mItems.Count));
		}

		private void Raise(ProgressEventArgs args)
		{
			if (Notify != null)
				Notify(this, args);
		}

		/// <summary>
		/// On a host without drive letters, "C:\Docs\a.txt" is "/Docs/a.txt".
		/// </summary>
		private static string LocalPath(string path)
		{
			if (Path.DirectorySeparatorChar == '\\')
				return path;
			path = path.Replace('\\', '/');
			if (path.Length > 1 && path[1] == ':')
				path = path.Substring(2);
			return path;
		}
	}
}

namespace Tanagra.BMU.Tools
{
	public interface IProgressCallback
	{
		void Begin(int minimum, int maximum);
		void SetText(string text);
		void StepTo(int value);
		bool IsAborting { get; }
		void End();
	}

	/// <summary>
	/// A progress window driven from another thread while it is shown; End closes it.
	/// </summary>
	public class ProgressWindow : Form, IProgressCallback
	{
		private Label mTextLabel = new Label();
		private ProgressBar mProgressBar = new ProgressBar();
		private Button mCancelButton = new Button();
		private bool mAborting = false;
		private ArrayList mPending = new ArrayList();

		public ProgressWindow()
		{
			ClientSize = new Size(400, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			mTextLabel.SetBounds(12, 12, 376, 20);
			mProgressBar.SetBounds(12, 40, 376, 20);
			mCancelButton.SetBounds(313, 72, 75, 25);
			mCancelButton.Text = "Cancel";
			mCancelButton.Click += delegate { OnCancel(); };
			Controls.AddRange(new Control[] { mTextLabel, mProgressBar, mCancelButton });
		}

		public bool IsAborting
		{
			get { return mAborting; }
		}

		protected virtual void OnCancel()
		{
			mAborting = true;
		}

		public void Begin(int minimum, int maximum)
		{
			Post(delegate { mProgressBar.Minimum = minimum; mProgressBar.Maximum = maximum; mProgressBar.Value = minimum; });
		}

		public void SetText(string text)
		{
			Post(delegate { mTextLabel.Text = text; });
		}

		public void StepTo(int value)
		{
			Post(delegate { mProgressBar.Value = Math.Min(value, mProgressBar.Maximum); });
		}

		public void End()
		{
			Post(new MethodInvoker(Close));
		}

		private void Post(MethodInvoker method)
		{
			lock (this)
			{
				if (!IsHandleCreated)
					mPending.Add(method);
				else
					try
					{
						BeginInvoke(method);
					}
					catch (InvalidOperationException)
					{
						// The window closed in the meantime, on a Cancel: nothing is left to update.
					}
			}
		}

		/// <summary>
		/// Calls that came before the window was up, an End among them, take effect now.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			lock (this)
			{
				foreach (MethodInvoker method in mPending)
					method();
				mPending.Clear();
			}
		}
	}
}
