/*
 * Lists the player's contest history. Start subscribes Refresh to the manager's history event and
 * sends the request. Each response rebuilds the scroll content with one ContestHistoryCell per
 * past contest, newest first, laid out left to right. The subscription is removed on destroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class ContestLobbyHistory : MonoBehaviour
{
    private const float ContestListMargin = 20.0f;
    private const float ContestListGap = 4.0f;

    ContestHistory contestHistory;

    void Start()
    {
        SingletonPattern.Singleton<ContestManager>.Instance.OnContestHistory += Refresh;

        RequestHistory();
    }

    void OnDestroy()
    {
        // CurrentInstance is checked so unsubscribing happens only while a manager exists.
        if (SingletonPattern.Singleton<ContestManager>.CurrentInstance != null)
        {
            SingletonPattern.Singleton<ContestManager>.Instance.OnContestHistory -= Refresh;
        }
    }

    public void RequestHistory()
    {
        SingletonPattern.Singleton<ContestManager>.Instance.RequestContestHistory();
    }

    public void Refresh(ContestHistory contestHistory)
    {
        Text statusText = transform.FindChild("StatusText").GetComponent<Text>();
        // Statistics are written before the empty check, so they show even when there are no
        // cells.
        statusText.text = "Total Won : " + contestHistory.statistics.totalWin + " Total Prize : " + contestHistory.statistics.totalPrize;

        // 스크롤뷰의 자식 객체 모두 삭제
        Transform parent = transform.FindChild("Scroll View/Viewport/Content");
        // Destroy is deferred to the end of the frame, so old cells linger until then while the
        // new cells are added beside them.
        foreach (Transform obj in parent)
        {
            Destroy(obj.gameObject);
        }

        // 내 전적 Cell 갱신
        if (!contestHistory.IsEmpty())
        {
            contestHistory.myHistory.Sort((a, b) =>
            {
                // Larger closed times sort first, which gives newest-first order.
                return (int)(b.closed - a.closed);
            });

            GameObject cellPrefab = UserResourceLoad.PrefabLoad("Contest/", "ContestHistoryCell");
            RectTransform cellPrefabTransform = cellPrefab.GetComponent<RectTransform>();
            float cellWidth = cellPrefabTransform.sizeDelta.x;
            float offset = ContestListMargin;
            // Each cell is shifted right by the running offset. With a cell width of 300, cells
            // sit at +20, +324 and +628; after three cells the offset is 932, and the final 20
            // margin makes the content 952 wide.
            for (int i = 0; i < contestHistory.myHistory.Count; i++)
            {
                ContestRoomDetails contest = contestHistory.myHistory[i];
                GameObject newCell = (GameObject)Instantiate(cellPrefab);
                newCell.transform.SetParent(parent, false);

                RectTransform newCellTransform = newCell.GetComponent<RectTransform>();
                float originX = newCellTransform.transform.localPosition.x;
                float originY = newCellTransform.transform.localPosition.y;
                float originZ = newCellTransform.transform.localPosition.z;

                newCellTransform.localPosition = new Vector3(originX + offset, originY, originZ);
                offset += cellWidth + ContestListGap;

                // 내 전적 갱신
                ContestHistoryCell contestHistoryCell = newCell.GetComponent<ContestHistoryCell>();
                contestHistoryCell.Refresh(contest);
            }

            offset += ContestListMargin;
            RectTransform parentTransform = parent.GetComponent<RectTransform>();
            parentTransform.sizeDelta = new Vector2(offset, parentTransform.sizeDelta.y);
        }
    }
}
