/*
 * Plays a swap animation over a reel tile. The object takes the tile's place and hides it, then
 * after a delay either restores the default look or plays "Hit" to switch in one of SwitchObjects.
 * CurSwitchIndex chooses the outcome and is read by AnihalfCall, which does the visual swap.
 * AniEndCall runs the stored callback half a second later.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace LuckyWheelSwitchObject
{
    public class SwitchObjectPosition : MonoBehaviour
    {
        public Action SwitchActionEndCallBack;

        GameObject TargetObject;
        [SerializeField] Animator SwitchAni;

        [SerializeField] GameObject DefaultObjects;

        [SerializeField] List<GameObject> SwitchObjects = new List<GameObject>();

        /// <summary>
        /// -1 means restore the original tile; 0 or more is an index into SwitchObjects.
        /// </summary>
        int CurSwitchIndex = -1;

        public void StartSwitchAction(GameObject _target, float _delay, int _switchIndex, Action _delegate = null)
        {
            gameObject.SetActive(true);
            transform.position = _target.transform.position;
            _target.SetActive(false);

            TargetObject = _target;
            SwitchActionEndCallBack = _delegate;

            CurSwitchIndex = _switchIndex;

            // Restarts from "Stop" so a reused object does not continue an earlier Hit.
            SwitchAni.Play("Stop", -1, 0f);
            StartCoroutine(SwitchAction(_delay));
        }

        IEnumerator SwitchAction(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            if (CurSwitchIndex == -1)
            {
                for (int i = 0; i < SwitchObjects.Count; ++i)
                {
                    SwitchObjects[i].SetActive(false);
                }
                DefaultObjects.SetActive(true);
                TargetObject.SetActive(true);
                gameObject.SetActive(false);
            }
            else
            {
                SwitchAni.Play("Hit", -1, 0f);
            }    
        }

        IEnumerator DelayCallBack(float _delay)
        {
            yield return new WaitForSeconds(_delay);
            SwitchActionEndCallBack();
        }

        public void AnihalfCall()
        {
            TargetObject.SetActive(false);
            DefaultObjects.SetActive(false);
            // Hides entries below the chosen index and shows that one; index 1 hides entry 0 and
            // shows entry 1, leaving later entries as they are.
            for (int i = 0; i < CurSwitchIndex;++i )
            {
                SwitchObjects[i].SetActive(false);
            }
            SwitchObjects[CurSwitchIndex].SetActive(true);
        }

        public void AniEndCall()
        {
            // With no callback stored, nothing is scheduled.
            if (SwitchActionEndCallBack != null)
                StartCoroutine(DelayCallBack(0.5f));
        }

    }

}
