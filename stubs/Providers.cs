// Stand-in for the backup product's Tanagra.DataClad.Providers library: the registry of providers, and
// the provider registered as Tanagra.HardDisk and Tanagra.FileCopy, which reads a backup store folder.
//
// The store of a job is <dest>/Gartelix/<usermachine>. At its top, one single-letter folder per drive
// ("C" is listed as "C:"); below, the backed-up tree, each saved version of a file stored as
// "<name>;<instance id>", and a version after which the file was deleted as "<name>;<instance id>;deleted".
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Tanagra.DataClad.Providers
{
	public enum ResultCode
	{
		SUCCESS,
		FAILED,
	}

	public delegate void ProviderEventHandler(object sender, ProviderEventArgs args);

	public class ProviderEventArgs : EventArgs
	{
		private string mFile;
		private ResultCode mResult;
		private string mMessage;

		public ProviderEventArgs(string file, ResultCode result, string message)
		{
			mFile = file;
			mResult = result;
			mMessage = message;
		}

		public string File { get { return mFile; } }
		public ResultCode Result { get { return mResult; } }
		public string Message { get { return mMessage; } }
	}

	public interface IProvider
	{
		void Config(Hashtable settings);
	}

	public interface IBackupProvider : IProvider
	{
		event ProviderEventHandler Notify;

		/// <summary>
		/// Throws when the store is not there.
		/// </summary>
		void Connect();
		bool ReadyToProcess(bool wait);
		IEnumerable EnumerateFolders(string path);
		IEnumerable EnumerateFiles(string path);
		IEnumerable EnumerateInstances(string path, bool latestOnly);

		/// <summary>
		/// Writes the item's version to target and raises Notify with the result.
		/// </summary>
		void Restore(RestoreItem item, string target);
	}

	/// <summary>
	/// One saved version of a file.
	/// </summary>
	public class FileInstance
	{
		private string mName;
		private long mInstanceID;
		private long mLength;
		private DateTime mLastWriteTime;
		private bool mDeleted;
		private string mStoredPath;

		public FileInstance(string storedPath)
		{
			string[] parts = Path.GetFileName(storedPath).Split(';');
			FileInfo info = new FileInfo(storedPath);
			mName = parts[0];
			mInstanceID = Convert.ToInt64(parts[1]);
			mDeleted = parts.Length > 2 && parts[2] == "deleted";
			mLength = info.Length;
			mLastWriteTime = info.LastWriteTime;
			mStoredPath = storedPath;
		}

		public string Name { get { return mName; } }
		public long InstanceID { get { return mInstanceID; } }
		public long Length { get { return mLength; } }
		public DateTime LastWriteTime { get { return mLastWriteTime; } }
		public bool Deleted { get { return mDeleted; } }
		public string StoredPath { get { return mStoredPath; } }
	}

	public class RestoreItem
	{
		private IBackupProvider mProvider;
		private string mPath;
		private FileInstance mInstance;

		public RestoreItem(IBackupProvider provider, string path, FileInstance instance)
		{
			mProvider = provider;
			mPath = path;
			mInstance = instance;
		}

		public IBackupProvider Provider { get { return mProvider; } }
		public FileInstance Instance { get { return mInstance; } }

		public string Path
		{
			get { return mPath; }
			set { mPath = value; }
		}
	}

	/// <summary>
	/// An entry of providers/RegisteredProviders.xml: a section named by the provider type id, holding
	/// the provider's Name, Type and Class.
	/// </summary>
	public class RegisteredProvider
	{
		private string mClassName;

		private RegisteredProvider(string className)
		{
			mClassName = className;
		}

		public static RegisteredProvider GetRegisteredProvider(string providersDir, string name, string type)
		{
			XmlDocument document = new XmlDocument();
			document.Load(Path.Combine(providersDir, "RegisteredProviders.xml"));
			foreach (XmlElement section in document.DocumentElement.SelectNodes("Section"))
			{
				if (Value(section, "Name") == name && Value(section, "Type") == type)
					return new RegisteredProvider(Value(section, "Class"));
			}
			throw new Exception(string.Format("No {0} provider is registered as {1}", type, name));
		}

		public static IProvider LoadProvider(string providersDir, RegisteredProvider provider)
		{
			return (IProvider)Activator.CreateInstance(Type.GetType(provider.mClassName, true));
		}

		private static string Value(XmlElement section, string name)
		{
			foreach (XmlElement setting in section.SelectNodes("Setting"))
				if (setting.GetAttribute("name") == name)
					return setting.GetAttribute("value");
			return null;
		}
	}

	/// <summary>
	/// Reads the store folder named by the "dest" and "usermachine" settings.
	/// </summary>
	public class FolderProvider : IBackupProvider
	{
		private string mRoot;

		public event ProviderEventHandler Notify;

		public void Config(Hashtable settings)
		{
			mRoot = Path.Combine(Path.Combine((string)settings["dest"], "Gartelix"), (string)settings["usermachine"]);
		}

		public void Connect()
		{
			if (!Directory.Exists(mRoot))
				throw new DirectoryNotFoundException("The backup store " + mRoot + " is not there.");
		}

		public bool ReadyToProcess(bool wait)
		{
			return Directory.Exists(mRoot);
		}

		/// <summary>
		/// At the top (null) only the drive folders count, listed as "C:".
		/// </summary>
		public IEnumerable EnumerateFolders(string path)
		{
			ArrayList folders = new ArrayList();
			string dir = StorePath(path);
			if (Directory.Exists(dir))
			{
				foreach (string folder in Directory.GetDirectories(dir))
				{
					string name = Path.GetFileName(folder);
					if (path != null)
						folders.Add(name);
					else if (name.Length == 1 && char.IsLetter(name[0]))
						folders.Add(name + ":");
				}
			}
			return folders;
		}

		/// <summary>
		/// The names of the files that have versions in the folder; none at the top.
		/// </summary>
		public IEnumerable EnumerateFiles(string path)
		{
			ArrayList files = new ArrayList();
			string dir = StorePath(path);
			if (path != null && Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, "*;*"))
				{
					string name = Path.GetFileName(file).Split(';')[0];
					if (!files.Contains(name))
						files.Add(name);
				}
			}
			return files;
		}

		/// <summary>
		/// The versions of the file, newest first.
		/// </summary>
		public IEnumerable EnumerateInstances(string path, bool latestOnly)
		{
			ArrayList instances = new ArrayList();
			string stored = StorePath(path);
			string dir = Path.GetDirectoryName(stored);
			if (Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, Path.GetFileName(stored) + ";*"))
				{
					FileInstance instance = new FileInstance(file);
					if (instance.Name == Path.GetFileName(stored))
						instances.Add(instance);
				}
			}
			instances.Sort(new NewestFirst());
			if (latestOnly && instances.Count > 1)
				instances.RemoveRange(1, instances.Count - 1);
			return instances;
		}

		public void Restore(RestoreItem item, string target)
		{
			ProviderEventArgs result = new ProviderEventArgs(target, ResultCode.SUCCESS, null);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(item.Instance.StoredPath, target, true);
				File.SetLastWriteTime(target, item.Instance.LastWriteTime);
			}
			catch (Exception e)
			{
				result = new ProviderEventArgs(target, ResultCode.FAILED, e.Message);
			}
			if (Notify != null)
				Notify(this, result);
		}

		/// <summary>
		/// "C:\Docs\a.txt" is &lt;store&gt;/C/Docs/a.txt.
		/// </summary>
		private string StorePath(string path)
		{
			string stored = mRoot;
			if (path != null)
				foreach (string part in path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
					stored = Path.Combine(stored, part.TrimEnd(':'));
			return stored;
		}

		private class NewestFirst : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((FileInstance)y).InstanceID.CompareTo(((FileInstance)x).InstanceID);
			}
		}
	}
}
