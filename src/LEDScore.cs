using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of LEDs showing a percent: LED i is lit while the percent is above i/Count. SetPercent
/// lights or dims them one LED per step; a menu row and HardSetPerc show the value at once.
/// </summary>
public class LEDScore : MonoBehaviour
{
	public List<Image> LEDS;
	public Color OnColor;
	public Color OffColor;
	public float StepTime = 0.05f;

	private int lit;
	private int target;
	private float lastStep;
	private bool menuItem;

	int litFor(float percent)
	{
		int count = 0;
		for (int i = 0; i < LEDS.Count; i++)
		{
			if (percent > (float)i / LEDS.Count)
				count++;
		}
		return count;
	}

	void show(int count)
	{
		lit = count;
		for (int i = 0; i < LEDS.Count; i++)
		{
			LEDS[i].color = i < count ? OnColor : OffColor;
		}
	}

	public void SetPercent(float percent)
	{
		target = litFor(percent);
		if (menuItem)
			show(target);
	}

	public void HardSetPerc(float percent)
	{
		target = litFor(percent);
		show(target);
	}

	/// <summary>
	/// The index of the highest lit LED, 0 when none is lit.
	/// </summary>
	public int GetLatestIndex()
	{
		return Mathf.Max(lit - 1, 0);
	}

	public void MenuItem()
	{
		menuItem = true;
	}

	/// <summary>
	/// Turns every LED off, so the next SetPercent lights them again step by step.
	/// </summary>
	public void ClearPlay()
	{
		show(0);
	}

	void Update()
	{
		if (lit != target && Time.time - lastStep >= StepTime)
		{
			lastStep = Time.time;
			lit += target > lit ? 1 : -1;
		}
		show(lit);
	}
}
