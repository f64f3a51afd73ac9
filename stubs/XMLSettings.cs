// Stand-in for the backup product's XMLSettings library: named settings in named sections of an XML
// file, e.g. <Controller><Section name="Instance"><Setting name="User Name" value="Docs"/></Section></Controller>.
using System.IO;
using System.Xml;

namespace XMLSettings
{
	public class Settings
	{
		private string mFile;
		private XmlDocument mDocument = new XmlDocument();

		/// <summary>
		/// An empty or missing file is an empty document whose root element is named root.
		/// </summary>
		public Settings(string root, string file)
		{
			mFile = file;
			if (File.Exists(file) && new FileInfo(file).Length > 0)
				mDocument.Load(file);
			else
				mDocument.AppendChild(mDocument.CreateElement(root.Length > 0 ? root : "Settings"));
		}

		public string GetSettingStr(string section, string key, string defaultValue)
		{
			XmlElement setting = Find(Find(mDocument.DocumentElement, "Section", section), "Setting", key);
			return setting == null ? defaultValue : setting.GetAttribute("value");
		}

		/// <summary>
		/// Writes the file at once.
		/// </summary>
		public void SaveSettingStr(string section, string key, string value)
		{
			XmlElement sectionElement = Find(mDocument.DocumentElement, "Section", section);
			if (sectionElement == null)
				sectionElement = Add(mDocument.DocumentElement, "Section", section);
			XmlElement setting = Find(sectionElement, "Setting", key);
			if (setting == null)
				setting = Add(sectionElement, "Setting", key);
			setting.SetAttribute("value", value);
			mDocument.Save(mFile);
		}

		/// <summary>
		/// Rows of name and value, or null when the section is missing.
		/// </summary>
		public string[,] GetSettingAll(string section)
		{
			XmlElement sectionElement = Find(mDocument.DocumentElement, "Section", section);
			if (sectionElement == null)
				return null;

			XmlNodeList settings = sectionElement.SelectNodes("Setting");
			string[,] all = new string[settings.Count, 2];
			for (int i = 0; i < settings.Count; i++)
			{
				all[i, 0] = ((XmlElement)settings[i]).GetAttribute("name");
				all[i, 1] = ((XmlElement)settings[i]).GetAttribute("value");
			}
			return all;
		}

		private static XmlElement Find(XmlElement parent, string tag, string name)
		{
			if (parent != null)
				foreach (XmlNode node in parent.ChildNodes)
					if (node is XmlElement && node.Name == tag && ((XmlElement)node).GetAttribute("name") == name)
						return (XmlElement)node;
			return null;
		}

		private XmlElement Add(XmlElement parent, string tag, string name)
		{
			XmlElement element = mDocument.CreateElement(tag);
			element.SetAttribute("name", name);
			parent.AppendChild(element);
			return element;
		}
	}
}
