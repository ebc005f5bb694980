/*
 * Holds serializable reel layout and spin timing values. A slot's height is element height plus
 * gap, and the reel's height is that unit times size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ReelSettings
{
	public int elementSizeMax = 1;
	public int size;
	public int windowSize;
	public int windowOffset;

	public float elementHeight;
	public float elementGap;
	public AnimationCurve stopBounceCurve;

	public float spinSpeed = 24.5f;
	public float spinSpeedHigh = 35f;
	public float stopBounceRate = 0.3f;

	public float durationSpeedUp = 0.2f;
	public float durationSpeedHigh = 2f;
	public float durationStopBounce = 0.3f;

	/// <summary>
	/// Example: height 100 and gap 10 give 110 per slot.
	/// </summary>
	public float elementUnitHeight{get{return elementHeight + elementGap;}}

	public float height{ get { return elementUnitHeight * size; } }
}
