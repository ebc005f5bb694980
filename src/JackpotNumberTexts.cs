/*
 * Looks up jackpot number texts by list index or by GameObject name and forwards number updates to
 * them. The name lookup returns the first match or -1, and ClassicGameScene uses it to pick a
 * shine index.
 */
using System.Collections.Generic;
using UnityEngine;

public class JackpotNumberTexts : MonoBehaviour
{
    [SerializeField] private List<NumberSynchronizing> JackPotTextList = new List<NumberSynchronizing>();

    public string GetJackPotTextName(int _index)
    {
        if (_index >= JackPotTextList.Count)
        {
            return null;
        }

        return JackPotTextList[_index].name;
    }

    public int GetJackPotSlotIndexByName(string _name)
    {
        for (int i = 0; i < JackPotTextList.Count; i++)
        {
            if (JackPotTextList[i].name == _name)
            {
                return i;
            }
        }

        return -1;
    }

    public void SetJackPotTextByIndex(double jackpotMultiple, long multiple, int _index)
    {
        JackPotTextList[_index].SetNumberText(jackpotMultiple, multiple , 20f);
    }
        

}
