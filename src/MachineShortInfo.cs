/*
 * Short listing info for a slot machine. The write-only sticker list is turned into boolean flags.
 */
using System;
using System.Collections.Generic;

public class MachineShortInfo
{
    public string id{get;set;}
	public string type{get;set;}
    public string title{get;set;}
    public string version{get;set;}
    public bool isOpenToAll{get;set;}
    public int minLevel{get;set;}
    public int position{get;set;}
    public string jackpot{get;set;}
    public Int64 jackpotPrize;

    public List<string> sticker
    {
        set
        {
            // A null list changes nothing. Otherwise isOpenToAll, isNew and isHot are reset before
            // matching, but isDeveloping is not reset, so once set it stays true. Matching is
            // case-sensitive and unknown tags are ignored.
            if(value != null)
            {
                isOpenToAll = false;
                isNew = false;
                isHot = false;

                foreach(string s in value)
                {
                    if(s.Equals("OpenToAll"))
                        isOpenToAll = true;
                    else if(s.Equals("New"))
                        isNew = true;
                    else if(s.Equals("Hot"))
                        isHot = true;
                    else if(s.Equals("CommingSoon"))
                        isDeveloping = true;
                }
            }
        }
    }

    public bool isNew
    {
        get;
        private set;
    }

    public bool isHot
    {
        get;
        private set;
    }

    public bool isDeveloping
    {
        get;
        private set;
    }
}
