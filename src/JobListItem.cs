/*
 * Holds a job's display name, its instance ID and its loaded settings. ToString returns the name,
 * so a ListBox holding these objects displays the job names.
 */
namespace Restore2
{
	public class JobListItem
	{
		private string mName;
		private string mInstanceId;
		private XMLSettings.Settings mSettings;

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}
		public string InstanceId
		{
			get { return mInstanceId; }
			set { mInstanceId = value; }
		}
		public XMLSettings.Settings InstanceSettings
		{
			get { return mSettings; }
			set { mSettings = value; }
		}

		public JobListItem()
		{
		}

		public JobListItem(string name, string instanceId, XMLSettings.Settings settings)
		{
			mName = name;
			mInstanceId = instanceId;
			mSettings = settings;
		}

		public override string ToString()
		{
			return mName;
		}
	}
}
