// Stand-in for the named-pipe remoting channel sample: a channel on the pipe named by the "pipe"
// property, served by System.Runtime.Remoting's IpcChannel.
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Microsoft.Samples.Runtime.Remoting.Channels.Pipe
{
	public class PipeChannel : IpcChannel
	{
		public PipeChannel(IDictionary properties, IClientChannelSinkProvider clientSinkProvider, IServerChannelSinkProvider serverSinkProvider)
			: base(IpcProperties(properties), clientSinkProvider, serverSinkProvider)
		{
		}

		private static IDictionary IpcProperties(IDictionary properties)
		{
			Hashtable ipc = new Hashtable();
			ipc["name"] = properties["name"];
			ipc["portName"] = properties["pipe"];
			return ipc;
		}
	}
}
