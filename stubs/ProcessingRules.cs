// Stand-in for the backup product's Tanagra.DataClad.DataAccess library: the typed DataSet of the backup
// rules, read from BackupRules.xml (ProcessingRule rows with their Path and Filters/FileTypes/Type rows).
using System;
using System.Collections;
using System.Data;

namespace Tanagra.DataClad.DataAccess
{
	public class ProcessingRules : DataSet
	{
		private ProcessingRuleDataTable mProcessingRule = new ProcessingRuleDataTable();

		public ProcessingRules()
		{
			DataSetName = "ProcessingRules";
			Tables.Add(mProcessingRule);

			DataTable path = new Table("Path", delegate(DataRowBuilder builder) { return new PathRow(builder); });
			path.Columns.Add(new DataColumn("subfolders", typeof(bool), null, MappingType.Attribute));
			path.Columns.Add(new DataColumn("Path_text", typeof(string), null, MappingType.SimpleContent));
			DataTable filters = new Table("Filters", delegate(DataRowBuilder builder) { return new FiltersRow(builder); });
			DataTable fileTypes = new Table("FileTypes", delegate(DataRowBuilder builder) { return new FileTypesRow(builder); });
			DataTable type = new Table("Type", delegate(DataRowBuilder builder) { return new TypeRow(builder); });
			type.Columns.Add(new DataColumn("Type_text", typeof(string), null, MappingType.SimpleContent));

			Nest(mProcessingRule, path);
			Nest(mProcessingRule, filters);
			Nest(filters, fileTypes);
			Nest(fileTypes, type);
		}

		public ProcessingRuleDataTable ProcessingRule
		{
			get { return mProcessingRule; }
		}

		/// <summary>
		/// Child elements in the file are rows of the child table, joined by hidden id columns.
		/// </summary>
		private void Nest(DataTable parent, DataTable child)
		{
			string key = parent.TableName + "_Id";
			if (!parent.Columns.Contains(key))
			{
				DataColumn id = parent.Columns.Add(key, typeof(int));
				id.AutoIncrement = true;
				id.ColumnMapping = MappingType.Hidden;
			}
			child.Columns.Add(new DataColumn(key, typeof(int), null, MappingType.Hidden));
			if (child.DataSet == null)
				Tables.Add(child);
			Relations.Add(parent.TableName + "_" + child.TableName, parent.Columns[key], child.Columns[key]).Nested = true;
		}

		private delegate DataRow RowFactory(DataRowBuilder builder);

		private class Table : DataTable
		{
			private RowFactory mFactory;

			public Table(string name, RowFactory factory) : base(name)
			{
				mFactory = factory;
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return mFactory(builder);
			}
		}

		public class ProcessingRuleDataTable : DataTable, IEnumerable
		{
			public ProcessingRuleDataTable() : base("ProcessingRule")
			{
				Columns.Add("ID", typeof(string));
				Columns.Add("Description", typeof(string));
				Columns.Add("ProviderID", typeof(string));
				Columns.Add("Action", typeof(string));
				Columns.Add("Enabled", typeof(bool));
				Columns.Add("ApplicationID", typeof(string));
			}

			public IEnumerator GetEnumerator()
			{
				return Rows.GetEnumerator();
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new ProcessingRuleRow(builder);
			}
		}

		public class Row : DataRow
		{
			internal Row(DataRowBuilder builder) : base(builder)
			{
			}

			protected T[] Children<T>(string relation) where T : DataRow
			{
				DataRow[] rows = GetChildRows(relation);
				T[] children = new T[rows.Length];
				Array.Copy(rows, children, rows.Length);
				return children;
			}
		}

		public class ProcessingRuleRow : Row
		{
			internal ProcessingRuleRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string ID { get { return (string)this["ID"]; } }
			public string Description { get { return (string)this["Description"]; } }
			public string ProviderID { get { return (string)this["ProviderID"]; } }
			public string Action { get { return (string)this["Action"]; } }
			public bool Enabled { get { return (bool)this["Enabled"]; } }
			public string ApplicationID { get { return (string)this["ApplicationID"]; } }

			public bool IsApplicationIDNull()
			{
				return IsNull("ApplicationID");
			}

			public PathRow[] GetPathRows()
			{
				return Children<PathRow>("ProcessingRule_Path");
			}

			public FiltersRow[] GetFiltersRows()
			{
				return Children<FiltersRow>("ProcessingRule_Filters");
			}
		}

		public class PathRow : Row
		{
			internal PathRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string Path_text { get { return (string)this["Path_text"]; } }
			public bool subfolders { get { return (bool)this["subfolders"]; } }

			public bool IsPath_textNull()
			{
				return IsNull("Path_text");
			}

			public bool IssubfoldersNull()
			{
				return IsNull("subfolders");
			}
		}

		public class FiltersRow : Row
		{
			internal FiltersRow(DataRowBuilder builder) : base(builder)
			{
			}

			public FileTypesRow[] GetFileTypesRows()
			{
				return Children<FileTypesRow>("Filters_FileTypes");
			}
		}

		public class FileTypesRow : Row
		{
			internal FileTypesRow(DataRowBuilder builder) : base(builder)
			{
			}

			public TypeRow[] GetTypeRows()
			{
				return Children<TypeRow>("FileTypes_Type");
			}
		}

		public class TypeRow : Row
		{
			internal TypeRow(DataRowBuilder builder) : base(builder)
			{
			}

			public string Type_text { get { return (string)this["Type_text"]; } }
		}
	}
}
