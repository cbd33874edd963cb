/// <summary>
/// Node kinds of a premade level: LOGIC has one gate column, LOGIC_2 two and LOGIC_4 three.
/// </summary>
public enum NodeType
{
	OPAMP,
	LOGIC,
	LOGIC_2,
	LOGIC_4,
	INDUCTOR,
	SWITCH
}
