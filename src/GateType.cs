/// <summary>
/// The six gates in the order of a gate's Gates sprite array, then INPUT for a switch.
/// </summary>
public enum GateType
{
	AND,
	OR,
	NAND,
	NOR,
	XOR,
	NXOR,
	INPUT
}
