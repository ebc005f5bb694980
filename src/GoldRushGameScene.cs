/*
 * Extends GameScene for a machine whose jackpot runs an extra game from an additively loaded
 * scene. After the slot info loads, it loads the JP_GoldRush scene and keeps that scene's
 * ExtraGame controller inactive. On a jackpot it hides the panels, shakes the camera, calls
 * FadeOut after one second, and at six seconds fades a shade in, starts the extra game and
 * switches music. It then waits until EndExtraGame credits the coins and clears jackpotGameOn.
 * Wild symbols fly along tweened paths toward a point above the reels, with a sound and a particle
 * burst at the end.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using DG.Tweening; // 흔들림을 줄때 사용

public class GoldRushGameScene : GameScene
{
	private const string SoundEffectName_WildEffect = "wild_fx";

    [SerializeField]
    private GameObject wildEffectPrefab;

    [SerializeField]
    private Animator Slot_Hit_Light;

    [SerializeField]
    private ParticleSystem GoldPathWildEffect;

    /// <summary>
    /// 잭팟 게임을 실행 하기전 일정 시간 화면이 흔들린다.
    /// Set jackpot effect little shake
    /// </summary>
    private bool jackpotShakeRotation = false;
    /// <summary>
    /// The rotation shake settings take effect only when jackpotShakeRotation is true.
    /// </summary>
    private float rotationDuration = 4.5f;
    private Vector3 rotationStrength = new Vector3(0.05f, 0.05f, 0.05f); // 잭팟 게임 실행전 흔들림(회전 흔들림)
    private int rotationVibrato = 10;
    private float rotationDelay = 0f;
    private float rotationRandomness = 90f;
    private bool rotationFadeOut = false;

    private bool jackpotShakePosition = true; // 잭팟 게임 실행전 흔들림(위치 이동)
    /// <summary>
    /// The position shake starts after 2 s and lasts 2.5 s, so it ends at 4.5 s, before the shade
    /// transition at 6 s.
    /// </summary>
    private float positionDelay = 2.0f;
    private float positionDuration = 2.5f;
    private Vector3 positionStrength = new Vector3(0.2f, 0.2f, 0.0f);
    private int positionVibrato = 30;
    private float positionRandomness = 90f;
    private bool positionFadeOut = true;

    /// <summary>
    /// Stays null until LoadExtraScene finishes and finds a root with ExtraGame;
    /// TransitToJackpotScene calls into it.
    /// </summary>
    private ExtraGame jackpotGameController;

    private IEnumerator LoadExtraScene()
    {
        string jackpotGame = "JP_GoldRush";
        if (!string.IsNullOrEmpty(jackpotGame))
        {
            // Additive Scene 로드
            yield return SceneManager.LoadSceneAsync(jackpotGame, LoadSceneMode.Additive);

            // Looked up by name after the async load completes, so the scene is loaded and its
            // roots can be read.
            var scene = SceneManager.GetSceneByName(jackpotGame);

            // Extra Scene Root
            var roots = scene.GetRootGameObjects();
            // Only root objects are searched and the first one with ExtraGame wins; it stays
            // inactive until the jackpot starts.
            foreach(var go in roots)
            {
                var extraGameController = go.GetComponent<ExtraGame>();
                if(extraGameController != null)
                {
                    jackpotGameController = extraGameController;
                    jackpotGameController.gameObject.SetActive(false);
                    break;
                }
            }
        }
    }

	protected override void SpinStartCall()
	{
		base.SpinStartCall();

        if(slotMachine.hasHitInfo)
            Slot_Hit_Light.Play("stop", -1, 0.0f);
	}

    protected override void OnSlotMachineInfoSuccess()
    {
        base.OnSlotMachineInfoSuccess();

        StartCoroutine(LoadExtraScene());
    }

    protected override void OnSpinSuccess()
    {
        base.OnSpinSuccess();

        // Setting this here means the wait in ShowJackpotEffect holds until EndExtraGame clears
        // it.
        if (slotMachine.isJackpot)
            slotMachine.jackpotGameOn = true;
    }

    protected override IEnumerator ShowOverallHitEffect()
    {
        if (slotMachine.hasHitInfo)
            Slot_Hit_Light.Play("hit", -1, 0.0f);

        // This is not an iterator, so the hit light starts when the method is called, not when the
        // returned enumerator is first advanced.
        return base.ShowOverallHitEffect();
    }

	protected override IEnumerator ShowWildEffect()
	{
		// Wild
		if (wildEffectPrefab != null)
		{
			bool hasWild = false;

            // Effects are parented to one temporary object so they can all be destroyed together
            // once the sequence ends.
            GameObject tempEffectPanel = new GameObject("TempEffectPanel");
            tempEffectPanel.transform.position = effectPanel.transform.position;
            Sequence sequenceTween = null;
            Tween pathTween = null;

            for (int reelIndex = 0; reelIndex < slotMachine.totalReel; reelIndex++)
            {
                for (int lineIndex = 0; lineIndex < slotMachine.totalLine[reelIndex]; lineIndex++)
                {
                    if (SlotMachineInfo.Symbol.Symbol.IsWildSymbol(GetCurrentReelSymbol(lineIndex, reelIndex)))
                    {
                        // Get parent transform
                        Transform parentTransform = this.reelLines[reelIndex].GetVisibleTile(lineIndex).transform;

                        // Create effect
                        var effect = Instantiate(this.wildEffectPrefab, parentTransform.position, Quaternion.identity) as GameObject;
                        effect.transform.SetParent(tempEffectPanel.transform, false);
                        // Keeps the prefab's own z and takes only x and y from the tile.
                        effect.transform.position = new Vector3(parentTransform.position.x, parentTransform.position.y, effect.transform.position.z);

                        // Offset of the reel from the middle reel; totalReel / 2 is integer
                        // division, so with 5 reels reel 0 gives -2 and reel 4 gives 2.
                        float standardX = reelIndex - Mathf.Floor(slotMachine.totalReel / 2);
                        if (standardX != 0)
                        {
                            // Pushes the first path point outward by 4.5 on the same side: -2
                            // becomes -6.5 and 2 becomes 6.5, so side wilds arc outward before
                            // meeting at (0, 3.5).
                            float moveX = standardX + ((standardX / Mathf.Abs(standardX)) * 4.5f);
                            pathTween = effect.transform.DOLocalPath(new[] { new Vector3(moveX, 3.8f, 0f), new Vector3(0f, 3.5f, 0f) }, 0.9f, PathType.CatmullRom, PathMode.Sidescroller2D, 10).
                                             SetEase(Ease.OutSine).OnComplete(() =>
                                             {
                                                 WildPathEffectEnd();
                                             });
                        }
                        else
                        {
                            // The middle reel's wild rises straight up from its current local
                            // height.
                            pathTween = effect.transform.DOLocalPath(new[] { new Vector3(0f, effect.transform.localPosition.y, 0f), new Vector3(0f, 3.5f, 0f) }, 0.9f, PathType.CatmullRom, PathMode.Sidescroller2D, 10).
                                             SetEase(Ease.OutSine).OnComplete(() =>
                                             {
                                                 WildPathEffectEnd();
                                             });
                        }

                        hasWild = true;
                    }
                }
            }

            // pathTween holds only the last wild's tween, so the callbacks below follow that path;
            // the other wilds' tweens run on their own.
            if (hasWild)
            {
				// Play wild effect sound
				AudioClip sound = FindSoundEffect(SoundEffectName_WildEffect);
				if (sound != null)
				{
					SoundManager.Instance.PlayClip(sound, false);
				}

                sequenceTween = DOTween.Sequence();
                sequenceTween.Append(pathTween);
                sequenceTween.AppendCallback(() =>
                {
                    if (jackpotEffect)
                    {
                        jackpotEffect.isSuccess = false;
                    }
                });
                // Waits half a second more, then destroys the temporary panel along with every
                // wild effect under it.
                sequenceTween.AppendInterval(0.5f);
                sequenceTween.AppendCallback(() =>
                {
                    Destroy(tempEffectPanel);
                });

                // The coroutine waits HitWildEffectDuration, however long the sequence itself
                // takes.
                yield return new WaitForSeconds(HitWildEffectDuration);
            }
            else
                Destroy(tempEffectPanel);
        }
    }

    protected override void WildPathEffectEnd()
    {
        // Every path end calls this; while the particle is playing the call is ignored, so several
        // wilds landing together give one burst.
        if (!this.GoldPathWildEffect.isPlaying)
        {
            this.GoldPathWildEffect.gameObject.SetActive(false);
            this.GoldPathWildEffect.gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Jackpot
	/// </summary> 
	protected override IEnumerator ShowJackpotEffect()
	{
		if (slotMachine.isJackpot)
		{
			// Set again here even though OnSpinSuccess already set it, so the wait below holds
			// until EndExtraGame clears it.
			slotMachine.jackpotGameOn = true;
			StartExtraGame();
			// Polls ExtraGameIsNotOver each frame; the coroutine resumes only after EndExtraGame
			// clears the flag.
			yield return new WaitWhile(ExtraGameIsNotOver);
			GetAccumulatedJackpotInfo();
			PopupManager.Instance.ResumeAnnounce();
			yield return new WaitForSeconds(1.0f);
		}
		else
		{	
			GetAccumulatedJackpotInfo();
			PopupManager.Instance.ResumeAnnounce();
        }

		yield return null;
    }

    bool ExtraGameIsNotOver()
    {
        return slotMachine.jackpotGameOn;
    }

	void StartExtraGame()
	{
		// Passing false hides the panels; EndExtraGame passes true to bring them back.
		activatePanelCallback.Invoke(false);
		SoundManager.Instance.StopMusic(2f);

		ShowJackpotStartAnimation();

		// Timeline from this call: FadeOut at 1 s, then the shade transition and the jackpot
		// effect stop both at 6 s.
		StartCoroutine(DelayAction(1f, FadeOut));
        StartCoroutine(DelayAction(6f, TransitWithShade));
	}

	void ShowJackpotStartAnimation()
	{
		jackpotEffect.isSuccess = true;
		if (jackpotShakeRotation == true) {
			UnityEngine.Camera.main.DOShakeRotation(rotationDuration, rotationStrength, rotationVibrato, rotationRandomness, rotationFadeOut).SetDelay(rotationDelay);
		}
		if (jackpotShakePosition == true) {
			UnityEngine.Camera.main.DOShakePosition(positionDuration, positionStrength, positionVibrato, positionRandomness, positionFadeOut).SetDelay(positionDelay);
		}

		StartCoroutine(DelayAction(6f, ()=>{jackpotEffect.Stop();}));
	}

    void TransitWithShade()
    {
        // The shade moves one unit past the camera's z so it covers the scene, and its position is
        // restored after it fades back out.
        var backupPosition = globalShadeSpriteRenderer.transform.localPosition;
        globalShadeSpriteRenderer.transform.localPosition = new Vector3(backupPosition.x, backupPosition.y, UnityEngine.Camera.main.transform.position.z + 1f);
        globalShadeSpriteRenderer.DOFade(1f, 0.5f).SetEase(Ease.Linear).OnComplete(()=>
        {
            // The extra game starts while the shade is fully opaque, then the shade fades out over
            // 1 s.
            TransitToJackpotScene();

            globalShadeSpriteRenderer.DOFade(0f, 1f).SetEase(Ease.Linear).OnComplete(()=>
            {
                globalShadeSpriteRenderer.transform.localPosition = backupPosition;
            });
        });
    }

    void TransitToJackpotScene()
    {
        // EndExtraGame is passed as the finish callback together with the jackpot info.
        jackpotGameController.StartGame(EndExtraGame, jackpotInfo);

        if(backgroundMusicJackpotGame != null)
        {
            SoundManager.Instance.PlayMusic(backgroundMusicJackpotGame);
            playingMusic = backgroundMusicJackpotGame;
        }
    }

	void EndExtraGame()
    {
        // 점보게임이 끝나면 크레딧계산 처리
        AddCredit(slotMachine.jackpotWinCoins);
        // Clearing this ends the WaitWhile in ShowJackpotEffect.
        slotMachine.jackpotGameOn = false;
        SoundManager.Instance.StopMusic(5);
        activatePanelCallback.Invoke(true);

        UpdateButtonStatus();
	}
}
