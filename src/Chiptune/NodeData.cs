using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Chiptune {
	/// <summary>
	/// A node of the merge graph. Its sockets are named after the node kind letter, the node ID and
	/// the socket index, e.g. "W3.1" is socket 1 of widget node 3.
	/// </summary>
	public class NodeData {
		[XmlAttribute] public int ID = -1;
		[XmlAttribute] public string Name = string.Empty;
		[XmlElement(ElementName="InputSocket")] public List<SocketData> InputSockets = new List<SocketData>();
		[XmlElement(ElementName="OutputSocket")] public List<SocketData> OutputSockets = new List<SocketData>();

		public int GetOutputConnectionCount() {
			int count = 0;
			foreach(SocketData socket in OutputSockets) {
				count += socket.Connections.Count;
			}
			return count;
		}
	}

	/// <summary>
	/// Sockets sort by name, so a node's inputs come in index order.
	/// </summary>
	public class SocketData : IComparable<SocketData> {
		[XmlAttribute] public string Name = string.Empty;
		[XmlElement(ElementName="Connection")] public List<ConnectionData> Connections = new List<ConnectionData>();

		public int CompareTo(SocketData other) {
			return string.CompareOrdinal(Name, other.Name);
		}

		/// <summary>
		/// The connection that leads to this socket from the other end.
		/// </summary>
		public static explicit operator ConnectionData(SocketData socket) {
			return new ConnectionData { Name = socket.Name };
		}
	}

	/// <summary>
	/// Names the socket at the other end of a link; its first letter is the node kind ('W' widget,
	/// 'M' merge, 'A' action).
	/// </summary>
	public class ConnectionData : IComparable<ConnectionData> {
		[XmlAttribute] public string Name = string.Empty;

		public int GetNodeID() {
			return int.Parse(Name.Substring(1, Name.IndexOf('.') - 1));
		}

		public int CompareTo(ConnectionData other) {
			return string.CompareOrdinal(Name, other.Name);
		}
	}
}
