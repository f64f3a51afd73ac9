// Stand-in for the backup product's Tanagra.DataClad library: what the restore pages ask of the backup
// rules (their folders and file types) in BackupRules.xml, in the product's per-user data folder.
using System;
using System.Collections;
using Tanagra.DataClad.DataAccess;
using Tanagra.Utility;

namespace Tanagra.DataClad
{
	public class PathSpec
	{
		private string mPath;

		public PathSpec(string path)
		{
			mPath = path;
		}

		public string Path
		{
			get { return mPath; }
			set { mPath = value; }
		}
	}

	public class ProcessingRulesHelper
	{
		private static string[,] sDefaultRules = {
			{ "D3426A11-4DA5-43bd-946B-B66F6907C30A", "My Computer" },
			{ "07DE00DA-6918-44F5-9ECA-628A3B3A6F81", "My Recent Pictures" } };

		public static PathSpec[] GetPathsForRule(ProcessingRules.ProcessingRuleRow row)
		{
			ArrayList paths = new ArrayList();
			foreach (ProcessingRules.PathRow path in row.GetPathRows())
				if (!path.IsPath_textNull())
					paths.Add(new PathSpec(path.Path_text));
			return (PathSpec[])paths.ToArray(typeof(PathSpec));
		}

		/// <summary>
		/// The rule's folders with their environment variables expanded.
		/// </summary>
		public static PathSpec[] GetActualPathsForRule(ProcessingRules.ProcessingRuleRow row)
		{
			PathSpec[] paths = GetPathsForRule(row);
			foreach (PathSpec path in paths)
				path.Path = Environment.ExpandEnvironmentVariables(path.Path);
			return paths;
		}

		/// <summary>
		/// The rule's file types, as written in the rules file ("*.txt").
		/// </summary>
		public static string[] GetFilters(ProcessingRules.ProcessingRuleRow row)
		{
			ArrayList types = new ArrayList();
			foreach (ProcessingRules.FiltersRow filters in row.GetFiltersRows())
				foreach (ProcessingRules.FileTypesRow fileTypes in filters.GetFileTypesRows())
					foreach (ProcessingRules.TypeRow type in fileTypes.GetTypeRows())
						types.Add(type.Type_text);
			return (string[])types.ToArray(typeof(string));
		}

		/// <summary>
		/// True when child is parent or lies below it. "\" and "/" are alike, and so are cases.
		/// </summary>
		public static bool PathContainsPath(string parent, string child)
		{
			parent = Normalize(parent);
			child = Normalize(child);
			return string.Compare(parent, child, true) == 0 || child.StartsWith(parent + "\\", StringComparison.OrdinalIgnoreCase);
		}

		private static string Normalize(string path)
		{
			return string.Join("\\", path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries));
		}

		/// <summary>
		/// The product's built-in rules, set for the provider.
		/// </summary>
		public static ProcessingRules GetDefaultRule(string providerId)
		{
			ProcessingRules rules = new ProcessingRules();
			for (int i = 0; i < sDefaultRules.GetLength(0); i++)
				rules.ProcessingRule.Rows.Add(new object[] { sDefaultRules[i, 0], sDefaultRules[i, 1], providerId, "Include", true });
			return rules;
		}

		public static bool IsRuleItemExist(ProcessingRules rules, string id)
		{
			foreach (ProcessingRules.ProcessingRuleRow row in rules.ProcessingRule)
				if (string.Compare(row.ID, id, true) == 0)
					return true;
			return false;
		}

		/// <summary>
		/// The rules of BackupRules.xml; none when it cannot be read.
		/// </summary>
		internal static ProcessingRules ReadRules()
		{
			ProcessingRules rules = new ProcessingRules();
			try
			{
				rules.ReadXml(ConfigManager.Instance.AppDataPath("BackupRules.xml"));
			}
			catch (Exception e)
			{
				DBG.ERROR(e.ToString());
			}
			return rules;
		}
	}

	public class ExtType
	{
		private string mName;
		private string mExtension;
		private string mExtension2;

		/// <summary>
		/// extension is bare ("txt"); extension2 as the rules file writes it ("*.txt").
		/// </summary>
		public ExtType(string name, string extension, string extension2)
		{
			mName = name;
			mExtension = extension;
			mExtension2 = extension2;
		}

		public string Name { get { return mName; } }
		public string Extension { get { return mExtension; } }
		public string Extension2 { get { return mExtension2; } }
	}

	/// <summary>
	/// The file types that each rule of BackupRules.xml defines.
	/// </summary>
	public class UserRuleDefine
	{
		public static readonly UserRuleDefine Instance = new UserRuleDefine();

		public bool HasFileTypeFilter(string ruleId)
		{
			return GetFileTypeExtensions(ruleId, true).Length > 0;
		}

		/// <summary>
		/// The rule's file types; none for a disabled rule unless includeDisabled.
		/// </summary>
		public string[] GetFileTypeExtensions(string ruleId, bool includeDisabled)
		{
			foreach (ProcessingRules.ProcessingRuleRow row in ProcessingRulesHelper.ReadRules().ProcessingRule)
				if (string.Compare(row.ID, ruleId, true) == 0 && (row.Enabled || includeDisabled))
					return ProcessingRulesHelper.GetFilters(row);
			return new string[0];
		}

		/// <summary>
		/// The rule's file types as ExtType, by bare extension.
		/// </summary>
		public Hashtable GetExtensions(string ruleId)
		{
			Hashtable extensions = new Hashtable();
			foreach (string type in GetFileTypeExtensions(ruleId, true))
			{
				string extension = type.TrimStart('*', '.');
				extensions[extension] = new ExtType(extension.ToUpper() + " Files", extension, type);
			}
			return extensions;
		}

		public static bool IsCurrentList(string[] list, string extension)
		{
			foreach (string item in list)
				if (string.Compare(item, extension, true) == 0)
					return true;
			return false;
		}
	}

	/// <summary>
	/// The file types of an application: those of the rules in BackupRules.xml made for it.
	/// </summary>
	public class KnownApplicationsHelper
	{
		public static readonly KnownApplicationsHelper Instance = new KnownApplicationsHelper();

		public string[] GetFileTypes(Guid applicationId)
		{
			ArrayList types = new ArrayList();
			foreach (ProcessingRules.ProcessingRuleRow row in ProcessingRulesHelper.ReadRules().ProcessingRule)
				if (!row.IsApplicationIDNull() && new Guid(row.ApplicationID) == applicationId)
					types.AddRange(ProcessingRulesHelper.GetFilters(row));
			return (string[])types.ToArray(typeof(string));
		}
	}
}
