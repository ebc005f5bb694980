/*
 * Indexes rule infos by rule name and maps each reel type to an ordered list of rule names. A
 * lookup by reel type and reward type then gathers the matching rules from every named group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SlotMachineInfo.Rule
{
	public class SymbolHitRuleV2
	{
		Dictionary<string, string[]> _reels = new Dictionary<string, string[]>();
		Dictionary<string, List<SymbolHitRuleInfoV2>> _rules = new Dictionary<string, List<SymbolHitRuleInfoV2>>();

		public SymbolHitRuleV2()
		{
		}

		public void AddReel(string type, string rules)
		{
			List<string> rulesList = new List<string>();
			string[] split = rules.Split(new char[]{',', '>', '|', ' '}, StringSplitOptions.RemoveEmptyEntries);
			// Walks tokens backwards, dropping each "*" together with the token before it: "a > b
			// * | c" splits into a, b, *, c and stores [c, a].
			for (int i = split.Length - 1; i >= 0; i--)
			{
				if (split[i].Equals("*"))
				{
					i--;
				} else
				{
					rulesList.Add(split[i]);
				}
			}
			// Dictionary.Add throws if the same reel type is added twice.
			_reels.Add(type, rulesList.ToArray());
		}

		public void AddRule(SymbolHitRuleInfoV2 rule)
		{
			if (rule == null)
				return;
			
			List<SymbolHitRuleInfoV2> list;
			if (!_rules.TryGetValue(rule.name, out list))
			{
				list = new List<SymbolHitRuleInfoV2>();
				_rules.Add(rule.name, list);
			}
			list.Add(rule);
		}

		public List<SymbolHitRuleInfoV2> GetHitRuleInfos(string reelType, string rewardType)
		{
			List<SymbolHitRuleInfoV2> infos = new List<SymbolHitRuleInfoV2>();
			List<SymbolHitRuleInfoV2> infoList;
			// The indexer throws KeyNotFoundException for an unregistered reel type, while rule
			// names with no rules are passed over.
			foreach (string reel in _reels[reelType])
			{
				if (_rules.TryGetValue(reel, out infoList))
				{
					foreach(SymbolHitRuleInfoV2 info in infoList)
					{
						if (info.rewardType.Equals(rewardType))
						{
							infos.Add(info);
						}
					}
				}
			}
			return infos;
		}

		public List<SymbolHitRuleInfoV2> GetHitRuleInfos(string ruleName)
		{
			List<SymbolHitRuleInfoV2> infos;
			if (_rules.TryGetValue(ruleName, out infos))
			{
				return infos;
			}
			else
			{
				return null;
			}
		}
	}
}
