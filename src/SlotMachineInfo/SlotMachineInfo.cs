/*
 * Parses a slot machine definition from LitJson JsonData into typed sections: window size,
 * betting, play method, symbols, jackpot, paylines, rules and reels. SlotMachineInfo.Parse reads
 * the required sections directly and the optional ones only when their key exists. Each parsed
 * reel is registered in ReelTable by type, so a later reel can name an earlier one to reuse its
 * sub-reels; this makes reel order matter. Lookups by reel type and column then serve reel strings
 * and spin flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace SlotMachineInfo
{
    /// <summary>
    /// custom holds rows per column. The width/height setters and the customSize setter each
    /// rebuild it, so whichever setter runs last decides the result.
    /// </summary>
    public class _WindowSize
    {
		private int _width;
		private int _height;
		
        public List<int> custom;

		public int width 
        {
			set 
            {
				_width = value;
				SetupCustomSize();
			}
		}
		
		public int height
        {
			set 
            {
				_height = value;
				SetupCustomSize();
			}
		}
		
        public string customSize
        {
			set 
            {
				// Empty entries are dropped, so "3,,4" gives [3, 4]; Int32.Parse throws on
				// non-numeric parts.
				string[] sizeString = value.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
				
				custom = new List<int>(sizeString.Length);
				
				for(var i = 0; i < sizeString.Length; i++)
					custom.Add(Int32.Parse(sizeString[i]));
			}
		}
		
        private void SetupCustomSize()
        {
			// Only when both sizes are positive: width 5 and height 3 gives [3, 3, 3, 3, 3].
			if(_width > 0 && _height > 0)
            {
				custom = new List<int>(_width);
				
				for(var i = 0; i < _width; i++)
					custom.Add(_height);
			}
		}
    }

    public class _BettingCost
    {
        public Int64 min{get;set;}
        public Int64 max{get;set;}
        public List<Int64> section{get;set;}
    }

    public class _BasicPlay
    {
        public string method{get;set;}
        public List<int> methodParam{get;set;}
        public List<int> requiredBetMultiplier{get;set;}

        public int GetDefaultBetMultiplier()
        {
            // The first multiplier is the default; the list must be non-empty.
            return requiredBetMultiplier[0];
        }
    }
    
    public class _TransformSymbol
    {
        public string type{get;set;}
        public string transformTurn{get;set;}
        public bool freeSpin{get; set;}

        public _Accumulate accumulate{private get;set;}
        public string accumulateScope
        {
            get
            {
                if(accumulate == null)
                {
                    // Null when no accumulate section was given.
                    return null;
                }

                return accumulate.scope;
            }
        }

        public class _Accumulate{
            public string scope{get;set;}
        }
    
        public _Condition condition{get;set;}
        public class _Condition{
            
			public class _Trigger{
                public string symbol{get;set;}
                public int   count{get;set;}
            }

            public class _Transform{
                public string from{get;set;}
                public string to{get;set;}
            }

            public int transformCount{get;set;}
        }

    }
    
    public class _Symbol
    {
        public string symbol{get;set;}
        public string type{get;set;}
        public int id{get;set;}
		/// <summary>
		/// A symbol spans one cell unless size is set.
		/// </summary>
		public int size = 1;
    }

    public class _Jackpot
    {
        public class _JackpotWin
        {
            public string type{get;set;}
            public double value{get;set;}
        }
        
        public string type{get;set;}
        public List<string> prizeType{get;set;}
    }

    public class _PayLine
    {
        public int      id{get;set;}
        public string   line{get;set;}
    }

    public class _Rule
    {
        public class _RewardData
        {
            public int count{get;set;}
            public Int64 value{get;set;}
        }

        public class _Reward
        {
            public string type{get;set;}
            public List<_RewardData> data{get;set;}
        }
        
        public class _Rewards
        {
			public class _AccumulateMethod
			{
				public string scope{get;set;}
				public string method{get;set;}
				public string apply{get;set;}
			}
			
            public string symbol{get;set;}
            public List<int> payLineId{get;set;}
            public string replaceSymbols{get;set;}
            public List<_Reward> reward{get;set;}
            
            public string symbols
            {
                get
                {
                    // The main symbol comes first, followed by any replacements, e.g. "A" and
                    // "W,X" give "A,W,X".
                    if(string.IsNullOrEmpty(replaceSymbols))
                        return symbol;
                    
                    return symbol + "," + replaceSymbols;
                }
            }
        }

        public string name{get;set;}
        public string type{get;set;}
        public List<_Rewards> rewards{get;set;}

        /// <summary>
        /// Deferred: yields one rule for each reward of each rewards entry, mapping hit count to
        /// payout. A duplicate count in one reward's data makes Add throw.
        /// </summary>
        public IEnumerable<global::SlotMachineInfo.Rule.SymbolHitRuleInfoV2> HitRuleInfos()
        {
            foreach(_Rewards rewardRule in rewards)
            {
                foreach(_Reward reward in rewardRule.reward)
                {
                    global::SlotMachineInfo.Rule.SymbolHitRuleInfoV2 rule = new global::SlotMachineInfo.Rule.SymbolHitRuleInfoV2();
                    rule.name = this.name;
                    rule.type = this.type;
                    rule.SetSymbolString(rewardRule.symbols);
                    rule.rewardType = reward.type;
                    rule.rewardValue = new Dictionary<int, Int64>();
                    foreach(_RewardData data in reward.data)
                    {
                        rule.rewardValue.Add(data.count, data.value);
                    }

                    yield return rule;
                }
            }
        }
    }

    public class _Reel
    {
        public class _Option
        {
            public bool spin{get;set;}
        }
        
        public class _SubReel
        {
            public int      id{get;set;}
            public string   reel{get;set;}
            public _Option  option{get;set;}
        }

        public string       type{get;set;}
        public List<_SubReel>  reels;
        public string       rules;

        public static _Reel Parse(JsonData json, Dictionary<string, _Reel> table)
        {
            _Reel reel = new _Reel();
            if(json != null)
            {
                reel.type = (string) json["type"];
                // A string names a reel parsed earlier, and its sub-reel list object is shared,
                // not copied. A name not yet in the table throws.
                if(json["reels"].IsString)
				{
                    reel.reels = table[(string)json["reels"]].reels;
				}
                else
                    reel.reels = JsonMapper.ToObject<List<_SubReel>>(json["reels"].ToJson());
                reel.rules = (string) json["rules"];
            }
            return reel;
        }
    }
    
    public class SlotMachineInfo
    {
        public int maxLevelForBabySpin;
        
        private Dictionary<string, _Reel> ReelTable;
        public SlotMachineInfo()
        {
            Reels = new List<_Reel>();
            ReelTable = new Dictionary<string, _Reel>();
        }

        public static SlotMachineInfo Parse(JsonData json)
        {
            SlotMachineInfo res = new SlotMachineInfo();
            if(json != null)
            {
                // Used only for Contains checks on optional keys.
                var dic = json as IDictionary;
                
                res.type = (string) json["type"];
                res.version = (string) json["version"];
                res.title = (string) json["title"];;
                res.WindowSize = JsonMapper.ToObject<_WindowSize>(json["WindowSize"].ToJson());
                res.BettingCost = JsonMapper.ToObject<_BettingCost>(json["BettingCost"].ToJson());
                res.BasicPlay = JsonMapper.ToObject<_BasicPlay>(json["BasicPlay"].ToJson());
                if(dic.Contains("TransformSymbol"))
                    res.TransformSymbol = JsonMapper.ToObject<_TransformSymbol>(json["TransformSymbol"].ToJson());
                res.Symbols = JsonMapper.ToObject<List<_Symbol>>(json["Symbols"].ToJson());
                if(dic.Contains("ExceptWildSymbol"))
                    res.ExceptWildSymbol = (string) json["ExceptWildSymbol"];
                if(dic.Contains("BonusGame"))
                    res.BonusGame = (string) json["BonusGame"];
                if(dic.Contains("Jackpot"))
                    res.Jackpot = JsonMapper.ToObject<_Jackpot>(json["Jackpot"].ToJson());
                if(dic.Contains("PayLines"))
                    res.PayLines = JsonMapper.ToObject<List<_PayLine>>(json["PayLines"].ToJson());
                // Reels are parsed in order so that string references can resolve against reels
                // already in ReelTable.
                foreach(JsonData data in json["Reels"])
                {
                    _Reel reel = _Reel.Parse(data, res.ReelTable);
                    res.Reels.Add(reel);
                    // A repeated reel type makes Add throw.
                    res.ReelTable.Add(reel.type, reel);
                }
                res.Rules = JsonMapper.ToObject<List<_Rule>>(json["Rules"].ToJson());
                if(dic.Contains("maxLevelForBabySpin"))
                    res.maxLevelForBabySpin = (int) json["maxLevelForBabySpin"];
            }
            return res;
        }

        public string                   type{get;set;}
        public string                   version{get;set;}
        public string                   title{get;set;}
        public _WindowSize              WindowSize{get;set;}
        public _BettingCost             BettingCost{get;set;}
        public _BasicPlay               BasicPlay{get;set;}
        public _TransformSymbol         TransformSymbol{get;set;}
        public List<_Symbol>            Symbols{get;set;}
        public _Jackpot                 Jackpot{get;set;}
        public string                   ExceptWildSymbol{get;set;}
        public string                   BonusGame{get;set;}
        public List<_PayLine>           PayLines{get;set;}
        public List<_Rule>              Rules{get;set;}
        public List<_Reel>              Reels{get;set;}

        public ICollection ContainingReelTypes()
        {
            return ReelTable.Keys;
        }

        public string GetReelString(string type, int col)
        {
            if(ReelTable.ContainsKey(type))
                return ReelTable[type].reels[col].reel;

            return string.Empty;
        }

        public bool IsSpinEnable(string type, int col)
        {
            // Spinning is allowed by default when the type is unknown or the sub-reel has no
            // option.
            if(ReelTable.ContainsKey(type) && ReelTable[type].reels[col].option != null)
                return ReelTable[type].reels[col].option.spin;

            return true;
        }
    }
}
