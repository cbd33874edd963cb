using System;
using System.Collections.Generic;

/// <summary>
/// The gate types of one column of a saved logic node.
/// </summary>
[Serializable]
public class SerializedColumn
{
	public List<GateType> gates;
}
