using System;
using System.Collections.Generic;

/// <summary>
/// One node of a premade level: its type, and for logic nodes the switch values and gate columns.
/// </summary>
[Serializable]
public class SerializedNode
{
	public NodeType nodeType;
	public bool EasyMode;
	public List<bool> inputs;
	public List<SerializedColumn> Columns;
}
