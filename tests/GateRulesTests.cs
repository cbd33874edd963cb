/*
 * Checks each two-input gate type against its truth table. A gate fed by two INPUT gates sits
 * alone in a LogicColumn, and the column is recomputed for all four input pairs and read back
 * through GetOutput.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Every gate's truth table, computed through a LogicColumn from two switches.
/// </summary>
public class GateRulesTests : GameTest
{
    [Theory]
    [InlineData(GateType.AND, false, false, false, true)]
    [InlineData(GateType.OR, false, true, true, true)]
    [InlineData(GateType.NAND, true, true, true, false)]
    [InlineData(GateType.NOR, true, false, false, false)]
    [InlineData(GateType.XOR, false, true, true, false)]
    [InlineData(GateType.NXOR, true, false, false, true)]
    public void GateOutputsFollowItsTruthTable(GateType type, bool ff, bool ft, bool tf, bool tt)
    {
        LogicGate a = new GameObject("Switch0").AddComponent<LogicGate>();
        LogicGate b = new GameObject("Switch1").AddComponent<LogicGate>();
        a.gateType = b.gateType = GateType.INPUT;
        LogicColumn column = new GameObject("Column").AddComponent<LogicColumn>();
        LogicGate gate = new GameObject("Gate").AddComponent<LogicGate>();
        gate.SetGateType(type);
        gate.Input1 = a;
        gate.Input2 = b;
        column.LogicGates = new[] { gate };

        bool[] expected = { ff, ft, tf, tt };
        for (int i = 0; i < 4; i++)
        {
            // Row i takes a from its high bit and b from its low bit, matching the order of
            // expected: i = 1 gives a false and b true (ft), and i = 2 gives a true and b false
            // (tf).
            a.SetupOutput(i >= 2);
            b.SetupOutput(i % 2 == 1);
            column.calculateLogic();
            Assert.Equal(expected[i], gate.GetOutput());
        }
    }
}
