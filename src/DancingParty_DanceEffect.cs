/*
 * Per-reel dance effect for the wild transformation: SpreadWildText lays out the text rows,
 * ReadyEffect fades them and shows the body in its stop pose, StartEffect starts the dance and
 * particles on delays, and EndEffect undoes it. Coroutines are started by name so EndEffect can
 * stop pending ones before they fire.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DancingParty_DanceEffect : MonoBehaviour {

    [SerializeField] private Animator                 Body_Ani;
    [SerializeField] private Animator                 Wild_Ani;

    [SerializeField] private GameObject               Back_Light;
    
    [SerializeField] private GameObject               Body_Effect;

    [SerializeField] private GameObject               Body_Particle;

    [SerializeField] private List<Transform>          TextTransforms;
    [SerializeField] private List<FadeInOutObject>    TextSprite;
    [SerializeField] private List<FadeInOutObject>    TextBgSprite;

    [SerializeField] private FadeInOutObject          TextBgBulb_One;
    [SerializeField] private FadeInOutObject          TextBgBulb_Two;

    public void SpreadWildText(Vector2 _pos, int _reelYindex, float YDis, float _speed)
    {
        for (int i = 0; i < TextTransforms.Count; i++)
        {
            TextTransforms[i].gameObject.SetActive(true);
            TextTransforms[i].position = _pos;

            // Every row but the one at _reelYindex slides away from it: with _reelYindex 1 and
            // YDis 2, row 0 moves up 2 and row 2 moves down 2.
            if (i < _reelYindex || i > _reelYindex)
            {
                TextTransforms[i].DOMoveY(TextTransforms[i].position.y + (_reelYindex - i) * YDis, _speed);
            }
        }

        for (int i=0; i<TextSprite.Count; i++)
        {
            TextSprite[i].StartNotFadeButOnlyVisible();
            // TextBgSprite is read with the same index, so it needs at least as many entries as
            // TextSprite.
            TextBgSprite[i].StartNotFadeButOnlyVisible();
        }

        TextBgBulb_One.StartFadeInOutForeverWithDelay(_speed);
        TextBgBulb_Two.StartFadeInOutForeverWithDelay(_speed);
    }

    private void HideWildText()
    {
        TextBgBulb_One.StopFadeInOut();
        TextBgBulb_Two.StopFadeInOut();

        for (int i = 0; i < TextSprite.Count; i++)
        {
            // Staggered so later rows fade first: with three rows the delays are 0.3, 0.2 and 0.1
            // seconds for rows 0, 1 and 2.
            TextSprite[i].StartFadeInOut(1, 0.0f, 0.2f, (TextSprite.Count - i) * 0.1f);
            TextBgSprite[i].StartFadeInOut(1, 0.0f, 0.2f, (TextSprite.Count - i) * 0.1f);
        }
    }

    public void StartWildAni()
    {
        Wild_Ani.gameObject.SetActive(true);
        Wild_Ani.Play("hit", -1, 0);
    }

    public void ReadyEffect()
    {
        HideWildText();
        Body_Effect.SetActive(true);
        Body_Ani.Play("stop", -1, 0);
    }

    public void StartEffect()
    {
        StartCoroutine("TurnOnBody", 0.2f);
        StartCoroutine("TurnOnParticle", 0.6f);
    }

    public void EndEffect()
    {
        Back_Light.SetActive(false);
        StopCoroutine("TurnOnBody");
        StopCoroutine("TurnOnParticle");
        StartCoroutine("TurnOffBody", 0.25f);
        Body_Particle.SetActive(false);
    }

    private IEnumerator TurnOnBody(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        Body_Ani.Play("hit", -1, 0);
    }

    private IEnumerator TurnOffBody(float _delay)
    {
        // The out animation plays only on an active body; the effect object is hidden after the
        // delay either way.
        if (Body_Ani.gameObject.activeSelf)
        {
            Body_Ani.Play("out", -1, 0);
        }
        yield return new WaitForSeconds(_delay);

        Body_Effect.SetActive(false);
    }

    private IEnumerator TurnOnParticle(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        Body_Particle.SetActive(true);
    }
}
