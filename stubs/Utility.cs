// Stand-in for the backup product's Tanagra.Utility library: configuration paths, logging, the command
// line, progress events and the small controls and formatters the restore pages use.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Tanagra.Utility
{
	public class ConfigManager
	{
		public static readonly ConfigManager Instance = new ConfigManager();

		/// <summary>
		/// The folder of Restore2.exe.
		/// </summary>
		public string InstallDir
		{
			get { return Path.GetDirectoryName(typeof(ConfigManager).Assembly.Location); }
		}

		public string PathToConfig(string relativePath)
		{
			return Path.Combine(InstallDir, relativePath);
		}

		/// <summary>
		/// A file in the product's per-user data folder.
		/// </summary>
		public string AppDataPath(string name)
		{
			return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Gartelix"), name);
		}
	}

	public class DBG
	{
		public static void INFO(string message) { Console.WriteLine("INFO: " + message); }
		public static void ERROR(string message) { Console.WriteLine("ERROR: " + message); }
		public static void VERBOSE(string message) { Console.WriteLine("VERBOSE: " + message); }
	}

	public class CommandSwitch
	{
		/// <summary>
		/// The key of the parsed command line in the pages' shared table.
		/// </summary>
		public const string Arguments = "arguments";
		public const string Job = "job";
	}

	/// <summary>
	/// Reads switches written as /name:value, /name=value or /name value ("-" may stand for "/").
	/// </summary>
	public class ArgumentsParser
	{
		private Hashtable mValues = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public ArgumentsParser(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
					continue;
				int separator = arg.IndexOfAny(new char[] { ':', '=' });
				if (separator > 0)
					mValues[arg.Substring(1, separator - 1)] = arg.Substring(separator + 1);
				else
					mValues[arg.Substring(1)] = i + 1 < args.Length ? args[++i] : string.Empty;
			}
		}

		public string this[string name]
		{
			get { return (string)mValues[name]; }
		}
	}

	public enum ProgressEventType
	{
		Progress,
		COMPLETE,
		Completed = COMPLETE,
		CANCEL,
		Error,
	}

	public delegate void ProgressEventHandler(object sender, ProgressEventArgs args);

	public class ProgressEventArgs : EventArgs
	{
		private ProgressEventType mType;
		private string mText;
		private int mValue;
		private int mMaximum;

		public ProgressEventArgs(ProgressEventType type, string text, int value, int maximum)
		{
			mType = type;
			mText = text;
			mValue = value;
			mMaximum = maximum;
		}

		public ProgressEventType Type { get { return mType; } }
		public string Text { get { return mText; } }
		public int Value { get { return mValue; } }
		public int Maximum { get { return mMaximum; } }
	}

	public class Formatter
	{
		public static string BytesToKBMBGB(ulong bytes)
		{
			if (bytes < 1024 * 1024)
				return ((bytes + 1023) / 1024) + " KB";
			if (bytes < 1024 * 1024 * 1024)
				return (bytes / (1024.0 * 1024)).ToString("0.0") + " MB";
			return (bytes / (1024.0 * 1024 * 1024)).ToString("0.00") + " GB";
		}
	}

	public class FileTypeScanner
	{
		public class FileType
		{
			private string mExtension;
			private string mName;
			private string[] mSubPaths;

			public FileType(string extension, string name) : this(extension, name, null, new ArrayList())
			{
			}

			/// <summary>
			/// path is the rule's first folder; paths holds all of them.
			/// </summary>
			public FileType(string extension, string name, string path, ArrayList paths)
			{
				mExtension = extension;
				mName = name;
				mSubPaths = (string[])paths.ToArray(typeof(string));
			}

			public string Name { get { return mName; } }
			public string Extension { get { return mExtension; } }
			public string[] SubPaths { get { return mSubPaths; } }

			public override string ToString()
			{
				return mName;
			}
		}
	}

	public class ImageComboItem
	{
		private string mText;
		private int mImageIndex;
		private object mTag;

		public ImageComboItem(string text, int imageIndex, object tag)
		{
			mText = text;
			mImageIndex = imageIndex;
			mTag = tag;
		}

		public int ImageIndex { get { return mImageIndex; } }
		public object Tag { get { return mTag; } }

		public override string ToString()
		{
			return mText;
		}
	}

	/// <summary>
	/// An owner-drawn combo box that draws each ImageComboItem's image before its text.
	/// </summary>
	public class ImageCombo : ComboBox
	{
		private ImageList mImageList;

		public ImageList ImageList
		{
			get { return mImageList; }
			set { mImageList = value; }
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				int x = e.Bounds.Left;
				ImageComboItem item = Items[e.Index] as ImageComboItem;
				if (mImageList != null && item != null && item.ImageIndex >= 0 && item.ImageIndex < mImageList.Images.Count)
				{
					mImageList.Draw(e.Graphics, x, e.Bounds.Top, item.ImageIndex);
					x += mImageList.ImageSize.Width + 2;
				}
				using (Brush brush = new SolidBrush(e.ForeColor))
					e.Graphics.DrawString(Items[e.Index].ToString(), e.Font, brush, x, e.Bounds.Top);
			}
			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}
	}

	/// <summary>
	/// Orders list view rows by the text of one column.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		private int mSortColumn = 0;
		private SortOrder mOrder = SortOrder.None;

		public int SortColumn
		{
			get { return mSortColumn; }
			set { mSortColumn = value; }
		}

		public SortOrder Order
		{
			get { return mOrder; }
			set { mOrder = value; }
		}

		public int Compare(object x, object y)
		{
			int result = string.Compare(((ListViewItem)x).SubItems[mSortColumn].Text, ((ListViewItem)y).SubItems[mSortColumn].Text, true);
			if (mOrder == SortOrder.Descending)
				return -result;
			return mOrder == SortOrder.Ascending ? result : 0;
		}
	}
}
