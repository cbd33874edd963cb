/*
 * Holds a column of gates. SetupColumn must run first: it resolves each PrefabWrapper to its
 * LogicGate, unwrapping it when no gate is found yet, and stores the gates in LogicGates in the
 * same order. calculateLogic then recomputes each gate's output in that order.
 */
using UnityEngine;

public class LogicColumn : MonoBehaviour
{
	[HideInInspector]
	public LogicGate[] LogicGates;

	public PrefabWrapper[] PrefabGates;

	// Use this for initialization
	void Start()
	{
	}

	public void SetupColumn()
	{
		LogicGates = new LogicGate[PrefabGates.Length];
		for (int i = 0; i < PrefabGates.Length; i++)
		{
			LogicGate l = PrefabGates[i].GetComponentInChildren<LogicGate>();
			if (l == null)
			{
				PrefabGates[i].Unwrap();
				l = PrefabGates[i].GetComponentInChildren<LogicGate>();
			}
			LogicGates[i] = l;
		}
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void calculateLogic()
	{
		foreach (LogicGate l in LogicGates)
		{
			// A null gate ends the pass, so the gates after it are not recalculated.
			if (l == null)
				return;
			l.CalculateOutput();
		}
		return;
	}
}
