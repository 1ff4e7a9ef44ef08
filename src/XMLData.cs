/*
 * XmlSerializer classes for a merge graph: a MergeGraph root holding repeated WidgetNode,
 * ActionNode and MergeNode elements. Each node's own settings are read from XML attributes.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Chiptune;

public class WidgetNodeData : NodeData{   
	[XmlAttribute] public string SpritePath = string.Empty;
	[XmlAttribute] public string SpriteName = string.Empty;
	[XmlAttribute] public bool IsShippable = false;
    /// <summary>
    /// -1 means no override; other values are used by WidgetBuilder as an index into its two
    /// shippable slots.
    /// </summary>
    [XmlAttribute] public int WDOverrideSlot = -1;
}

public class MergeNodeData : NodeData{
	/// <summary>
	/// Strict merges are recorded only for the widget that does not feed the first sorted input
	/// socket.
	/// </summary>
	[XmlAttribute] public bool IsStrict;
}

[XmlRootAttribute("MergeGraph")]
public class MergeXMLData {
	[XmlElement(ElementName="WidgetNode")] public List<WidgetNodeData> Widgets = new List<WidgetNodeData>();
	[XmlElement(ElementName="ActionNode")] public List<NodeData> Actions = new List<NodeData>();
	[XmlElement(ElementName="MergeNode")] public List<MergeNodeData> Merges = new List<MergeNodeData>();
}
