/*
 * Switches a cover fade and a glow fade between a hidden state, a glowing shown state and a spin
 * animation on the cover.
 */
using UnityEngine;

public class HitInfoShowObj : MonoBehaviour
{
	[SerializeField]
	FadeInOutObject CoverFade;

	[SerializeField]
	FadeInOutObject GlowFade;


	public void Hide()
	{
		CoverFade.StartNotFadeButOnlyVisible();
		GlowFade.StopFadeInOut(false);

	}
	public void Show()
	{
		CoverFade.StopFadeInOut(false);
		GlowFade.StartFadeInOutForeverWithExpo();
	}

	public bool SpiningShow()
	{
		// Passes SpiningStop as the callback and returns whatever StartFadeInOut_LuckyWheel
		// reports.
		return CoverFade.StartFadeInOut_LuckyWheel(2, 0f, 1.4f, 0f, SpiningStop);
	}

	public void SpiningStop()
	{
		CoverFade.StopFadeInOut(true);
	}
}
