/*
 * Debug free-game intro: fades in the shadow and spawns FreeSpinText, after one second plays the
 * cover animation and swaps bg_1 for bg_2, then 1.45 seconds later removes the text and hides the
 * cover.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class freegame_show_effect : MonoBehaviour
{    
    public Animator FreegameCover;
    public GameObject bg_1;
    public GameObject bg_2;

    public SpriteRenderer shadow;

    public void debug_Start()
    {
        StartCoroutine(debug_StartFreeGame());
    }

    public IEnumerator debug_StartFreeGame()
    {
        bg_1.SetActive(true);
        bg_2.SetActive(false);

        // Starts fully transparent so the 0.5 second fade runs from 0 to 1.
        shadow.color = new Color(1,1,1,0);

        GameObject prefab = UserResourceLoad.PrefabLoad(string.Empty, "FreeSpinText");
        GameObject freeSpinText = Instantiate(prefab);

        shadow.DOFade(1, 0.5f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(1);

        FreegameCover.gameObject.SetActive(true);
        FreegameCover.Play("coverOff");

        bg_1.SetActive(false);
        bg_2.SetActive(true);

        yield return new WaitForSeconds(1.45f);

        Destroy(freeSpinText);
        FreegameCover.gameObject.SetActive(false);
    }
}
