/*
 * Shows the ongoing contests as a horizontal list and keeps their jackpot counters live. A
 * coroutine shows a loading popup, then asks ContestManager for the contest list every 30 seconds.
 * Each answer reaches Refresh, which rebuilds one ContestElement per contest, records the jackpot
 * counters and hides the popup. While the component is enabled, it listens to the slot manager's
 * jackpot update and pushes new prizes into those counters; disabling stops polling and jackpot
 * updates, and enabling again restarts both.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class ContestLobbyTournament : MonoBehaviour
{
    private const float ContestListMargin = 20.0f;
    private const float ContestListGap = 4.0f;

    /// <summary>
    /// Set by OnDisable so OnEnable knows to restart polling. It is false on the first enable, so
    /// Start launches the first loop instead.
    /// </summary>
    private bool coroutinePaused;
    // 챔피언십 잭팟 현황
    private GameObject contestPanelPrefab;
    private GameObject contestPanelJackpot;
    private GameObject openToAllPrefab;
    private GameObject defaultRoomPrefab;

    /// <summary>
    /// Keys are machine infos, so two contests on the same machine share one entry, holding the
    /// last counter registered.
    /// </summary>
    Dictionary<MachineShortInfo, NumberSynchronizing> contestJackpotPrizeTexts = new Dictionary<MachineShortInfo, NumberSynchronizing>();

    void Start()
    {
        SingletonPattern.Singleton<ContestManager>.Instance.OnContestList += this.Refresh;

        StartCoroutine(ContetsListSync());

        // 챔피언십 잭팟 현황
        contestPanelPrefab = UserResourceLoad.PrefabLoad("Contest/", "ContestElement");
        contestPanelJackpot = UserResourceLoad.PrefabLoad("Lobby/", "RoomButtonJackpot");
        openToAllPrefab = UserResourceLoad.PrefabLoad("Lobby/", "OpenToAll");
    }

    void OnDestroy()
    {
        if (SingletonPattern.Singleton<ContestManager>.CurrentInstance != null)
        {
            SingletonPattern.Singleton<ContestManager>.Instance.OnContestList -= this.Refresh;
        }
    }

    void OnEnable()
    {
        if(coroutinePaused)
        {
            // Restarting shows the loading popup again and requests the list immediately.
            StartCoroutine(ContetsListSync());
            coroutinePaused = false;
        }

        // 잭팟 정보 갱신 함수 등록
        SingletonPattern.Singleton<SlotMachineManager>.Instance.OnJackpotPrizePoolUpdate += RefreshContestJackpotPrize;
    }

    void OnDisable()
    {
        StopAllCoroutines();
        coroutinePaused = true;

        // 카운팅 Ui 잭팟 갱신 중단, 잭팟 정보 갱신 콜백 등록 해제
        if (SingletonPattern.Singleton<SlotMachineManager>.CurrentInstance != null)
        {
            // The counters are forgotten here; the next Refresh registers them again.
            contestJackpotPrizeTexts.Clear();
            SingletonPattern.Singleton<SlotMachineManager>.Instance.StopJackpotPrizeUpdate();
            SingletonPattern.Singleton<SlotMachineManager>.Instance.OnJackpotPrizePoolUpdate -= RefreshContestJackpotPrize;
        }
    }

    IEnumerator ContetsListSync()
    {
        // Shown once per coroutine start. Refresh hides it in both the filled and the empty
        // outcome.
        PopupManager.Instance.ShowLoadingPopUp("contestlist", 0.7f);

        while (true)
        {
            SingletonPattern.Singleton<ContestManager>.Instance.RequestContestLobby();
            // Polls every 30 seconds until OnDisable stops the coroutine.
            yield return new WaitForSeconds(30.0f);
        }
    }

    public void Refresh(List<ContestRoomDetails> contestRooms)
    {
        // 사용할 수 없는 슬롯이 있으면 기본 RoomButton 프리팹을 가져옴.
        if (defaultRoomPrefab == null && SingletonPattern.Singleton<SceneLoader>.Instance.detectedUnavailable)
        {
            // Loaded once, and only after the scene loader has detected an unavailable scene.
            // Otherwise null is passed on as the fallback prefab.
            defaultRoomPrefab = UserResourceLoad.PrefabLoad("Lobby/", "RoomButton");
        }

        // 스크롤뷰의 자식 객체 모두 삭제
        Transform parent = transform.FindChild("Scroll View/Viewport/Content");
        foreach (Transform obj in parent)
        {
            Destroy(obj.gameObject);
        }

        // A null list, which ContestManager sends on a failed response, is treated like an empty
        // one and shows Upcoming.
        if (contestRooms != null && contestRooms.Count > 0)
        {
            RectTransform contestPanelPrefabTransform = contestPanelPrefab.GetComponent<RectTransform>();
            float contestPanelWidth = contestPanelPrefabTransform.sizeDelta.x;
            float offset = ContestListMargin;
            // Cleared before rebuilding so counters of destroyed elements are no longer updated.
            contestJackpotPrizeTexts.Clear();

            for (int i = 0; i < contestRooms.Count; i++)
            {
                ContestRoomDetails contest = contestRooms[i];
                GameObject newContestPanel = (GameObject)Instantiate(contestPanelPrefab);
                newContestPanel.transform.SetParent(parent, false);

                RectTransform newContestPanelTransform = newContestPanel.GetComponent<RectTransform>();
                float originX = newContestPanelTransform.transform.localPosition.x;
                float originY = newContestPanelTransform.transform.localPosition.y;
                float originZ = newContestPanelTransform.transform.localPosition.z;

                newContestPanelTransform.localPosition = new Vector3(originX + offset, originY, originZ);
                // Same layout as the history list: each panel sits at the running offset, which
                // grows by the panel width plus the 4-unit gap. The content width ends as the
                // offset plus the 20-unit margin.
                offset += contestPanelWidth + ContestListGap;

                ContestElement contestElement = newContestPanel.GetComponent<ContestElement>();
                contestElement.Refresh(contest, openToAllPrefab, contestPanelJackpot, defaultRoomPrefab);

                // 잭팟 존재하면 갱신 리스트에 추가
                string machineId = contest.slotIds[0];
                // The machine is looked up from the same first slot id ContestElement used, so the
                // key matches the machine behind the counter.
                MachineShortInfo slotInfo = SingletonPattern.Singleton<SlotMachineManager>.Instance.GetMachineInfo(machineId);

                if (!String.IsNullOrEmpty(slotInfo.jackpot))
                {
                    if (contestElement.jackpotText != null)
                    {
                        contestJackpotPrizeTexts[slotInfo] = contestElement.jackpotText;
                    }
                }
            }

            offset += ContestListMargin;
            RectTransform parentTransform = parent.GetComponent<RectTransform>();
            parentTransform.sizeDelta = new Vector2(offset, parentTransform.sizeDelta.y);

            // status message
            Text statusText = transform.FindChild("StatusText").GetComponent<Text>();
            statusText.text = string.Empty;
        }
        else
        {
            Text statusText = transform.FindChild("StatusText").GetComponent<Text>();
            statusText.text = "Upcoming";
        }

        PopupManager.Instance.HideLoadingPopUp("contestlist");
    }

    // 챔피언십 잭팟 현황 갱신
    private void RefreshContestJackpotPrize()
    {
        // On each pool update, reads every registered machine's current jackpotPrize and hands it
        // to that machine's counter with twice the update term.
        if (contestJackpotPrizeTexts.Count > 0)
        {
            foreach (MachineShortInfo key in contestJackpotPrizeTexts.Keys)
            {
                contestJackpotPrizeTexts[key].SetNumberText(key.jackpotPrize, SingletonPattern.Singleton<SlotMachineManager>.Instance.jackpotPrizeUpdateTerm * 2);
            }
        }
    }
}
