/*
 * Holds one named hit rule: a rule type, the target symbol ids, a reward type and a
 * count-to-reward table, filled field by field by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SlotMachineInfo.Symbol;

namespace SlotMachineInfo.Rule
{
	public class SymbolHitRuleInfoV2
	{
		public string name;
		public string type;
		public List<int> symbols;
		public string rewardType;
		public Dictionary<int, long> rewardValue;

		public SymbolHitRuleInfoV2()
		{
		}

		public void SetSymbolString(string symbolString)
		{
			String[] tmp = symbolString.Split(new char[]{',', ' '}, StringSplitOptions.RemoveEmptyEntries);
			symbols = new List<int>(tmp.Length);
			for (int i = 0; i < tmp.Length; i++)
			{
				string symball = tmp [i];
				// A token ending in ')' is cut at its '(' so that "wild(2)" looks up "wild".
				if (symball.EndsWith (")")) {
					symball = symball.Substring (0, symball.IndexOf ('('));
				}
				symbols.Add(global::SlotMachineInfo.Symbol.Symbol.GetSymbolWithName(symball).id);
			}
		}

		public bool IsLineDependent()
		{
			if (type == "ContinuousHit" || type == "PlayLineAppear")
			{
				return true;
			}
			return false;
		}

		public bool NeedContinuous()
		{
			if (type == "ContinuousHit" || type == "WaysContinuousHit")
			{
				return true;
			}
			return false;
		}

		public bool IsTargetSymbol(int symbol)
		{
			return symbols.Contains(symbol);
		}

		public int MinimumCount()
		{
			// Starting from Int32.MaxValue means an empty reward table returns Int32.MaxValue.
			int minimum = Int32.MaxValue;
			foreach (int key in rewardValue.Keys)
			{
				if (key < minimum)
					minimum = key;
			}
			return minimum;
		}
	}
}
