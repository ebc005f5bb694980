/*
 * Plays a chain of win text animators together with a coin particle. StartWinText queues the
 * animator for a new win id, shows it at once when nothing is showing, and turns on the particle.
 * Update then switches to the next queued animator each time the current state's normalized time
 * passes its length. StopWinText hides everything and clears the queue, and ReceiveNoticeNumber
 * maps a number to one of four win ids.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;
using DG.Tweening;

public class GoldenBellJackPotParticleEffect : MonoBehaviour
{
    [SerializeField] private List<Animator> WinTextImages;
    [SerializeField] private ParticleSystem CoinParticle;

    private Animator CurWinText;
    private Animator NextWinText;

    // 승리 이펙트가 연속으로 이어서 출력되도록 큐에 보관
    private int CurWinID = -1;
    private Queue AnimatorQ = new Queue();

    public void StartWinText(int _winId)
    {
        // Repeating the current id only keeps the particle on; a different id is queued behind any
        // texts still waiting.
        if (_winId != CurWinID)
        {
            AnimatorQ.Enqueue(WinTextImages[_winId]);
            if (CurWinID == -1)
            {
                CurWinText = GetNextQ();
                CurWinText.gameObject.SetActive(true);
            }

            CurWinID = _winId;
        }

        PlayParticle();
    }

    public void StopWinText()
    {        
        if (CurWinID == -1 )
        {
            return;
        }

        CurWinText.gameObject.SetActive(false);
        CoinParticle.gameObject.SetActive(false);

        CurWinID = -1;
        CurWinText = null;
        AnimatorQ.Clear();
    }

    private void Update()
    {
        // 잭팟 이펙트 출력중일때 이펙트 체크 
        if(CurWinID == -1)
        {
            return;
        }

        CheckCurWinText();
    }

    private void CheckCurWinText()      // 이펙트 재생주기 체크 후 다음 이펙트 재생
    {     
        // Compares normalized time with the state's length in seconds; a 2 s looping clip switches
        // once normalizedTime passes 2.0, after two full loops.
        if (CurWinText.GetCurrentAnimatorStateInfo(0).length < CurWinText.GetCurrentAnimatorStateInfo(0).normalizedTime)
        {
            NextWinText = GetNextQ();
            // With an empty queue, the current text keeps playing.
            if (NextWinText != null)
            {
                CurWinText.gameObject.SetActive(false);
                NextWinText.gameObject.SetActive(true);
                CurWinText = NextWinText;
            }

        }
    }

    private Animator GetNextQ()     // 출력할 다음 이펙트 반환
    {
        if(AnimatorQ.Count == 0)
        {
            return null;
        }

        return (Animator)AnimatorQ.Dequeue();
    }

    private void PlayParticle()
    {
        if (CoinParticle.gameObject.activeSelf)
        {
            return;
        }

        CoinParticle.gameObject.SetActive(true);
    }

    public void ReceiveNoticeNumber(int _num) // 공지 넘버 받기
    {
        // Numbers below 100 start nothing; 4999 gives id 1 and 8000 or more gives id 3.
        if (_num >= 100 && _num < 1000)
        {
            this.StartWinText(0);
        }
        else if (_num >= 1000 && _num < 5000)
        {
            this.StartWinText(1);
        }
        else if (_num >= 5000 && _num < 8000)
        {
            this.StartWinText(2);
        }
        else if (_num >= 8000)
        {
            this.StartWinText(3);
        }
    }
}
