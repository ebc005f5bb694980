/*
 * Shows the player's experience toward the next level as "current/needed (percent%)". It runs once
 * on Start, using the account's level and experience and the level table's maximum for that level.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTooltip : MonoBehaviour {
    public Text xpText;

    void Start()
    {
        int curLv = SingletonPattern.Singleton<AccountManager>.Instance.level;
        long curExp = SingletonPattern.Singleton<AccountManager>.Instance.exp;
        long nextExp = SingletonPattern.Singleton<TableManager>.Instance.levelTable.ExpMax( curLv );
        // Decimal division avoids float rounding on large long values. Example: 250 of 1000 gives
        // 0.25, then 25, shown as "250/1000 (25%)".
        System.Decimal percent = System.Decimal.Divide(System.Convert.ToDecimal(curExp), System.Convert.ToDecimal(nextExp));
        int convertPercent = Mathf.FloorToInt((float)(decimal.ToDouble(percent)) * 100);
        xpText.text = string.Format("{0}/{1} ({2}%)", curExp, nextExp, convertPercent);
    }
}
