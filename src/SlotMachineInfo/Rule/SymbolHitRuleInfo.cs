/*
 * Describes pay rules as per-reel symbol sets and matches reel symbols against them. FixedSymbol
 * packs allowed symbol ids into a 32-bit mask. SymbolHitRuleInfo pairs one mask per reel with a
 * rule type, a reward type and a count-to-reward table. SymbolHitRule builds those infos from
 * comma- or space-separated symbol names and files them by reward type. The Symbol registry must
 * already hold every named symbol, because names become ids through it while rules are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SlotMachineInfo.Symbol;

namespace SlotMachineInfo.Rule
{
	public class FixedSymbol
	{
		uint symbols = 0xFFFFFFFF;

		public FixedSymbol()
		{
		}

		public FixedSymbol(int index)
		{
			// C# masks shift counts to five bits, so id 33 would set the same bit as id 1.
			symbols = 1u << index;
		}
		
		/// <summary>
		/// One shared instance is assigned to every unrestricted reel, so appending to it would
		/// change all of those reels at once.
		/// </summary>
		public static FixedSymbol Undefined = new FixedSymbol();

		public bool Contains(int index)
		{
			return ((int)symbols & (1 << index)) != 0;
		}

		public bool IsUndefined()
		{
			return (symbols == 0xFFFFFFFF);
		}

		public void Append(int index)
		{
			symbols |= (1u << (index & 31));
		}

		public IEnumerable<int> Symbols()
		{
			uint tmp = symbols;
			int index = 0;
			// Walks bits from lowest to highest and stops once no set bits remain; for Undefined
			// this yields every id from 0 to 31.
			while (tmp > 0)
			{
				if ((tmp & 1) != 0)
				{
					yield return index;
				}
				tmp >>= 1;
				index++;
			}
			yield break;
		}

		public override string ToString ()
		{
			System.Text.StringBuilder bd = new System.Text.StringBuilder ();
			foreach (int id in Symbols()) {
				bd.Append ("(" + global::SlotMachineInfo.Symbol.Symbol.GetSymbolWithID (id).name + ")");
			}
			return bd.ToString ();
		}
	}
	
	public class SymbolHitRuleInfo
	{
		public const int UndefinedSymbolIndex = -1;
		public static int MatchSkip = 0;
		public static int MatchSuccess = 1;
		public static int MatchFail = -1;

		string ruleType;
		FixedSymbol[] fixedSymbol;
		string rewardType;
		Dictionary<int, long> rewardData;
		
		public SymbolHitRuleInfo()
		{
		}

		public SymbolHitRuleInfo(string rule, FixedSymbol[] fixedSymbol, string reward, Dictionary<int, long> rewardData)
		{
			this.ruleType = rule;
			this.fixedSymbol = fixedSymbol;
			this.rewardType = reward;
			this.rewardData = rewardData;
		}

		~SymbolHitRuleInfo() {
			if (rewardData != null) {
				rewardData.Clear ();
			}
		}

		public bool LineDependent()
		{
			if (ruleType == "ContinuousHit" || ruleType == "WaysContinuousHit")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Undefined reels are skipped and a listed symbol matches. A wild matches if the reel
		/// lists at least one symbol outside the except-wild list. Example: for a reel of {cherry}
		/// and a wild symbol, the result is success unless cherry is wild-excepted, and fail
		/// otherwise.
		/// </summary>
		public int CheckMatchable(int index, int symbolId)
		{
			if (fixedSymbol [index].IsUndefined ())
			{
				return MatchSkip;
			}
			else if (fixedSymbol [index].Contains (symbolId))
			{
				return MatchSuccess;
			}
			else if (global::SlotMachineInfo.Symbol.Symbol.IsWildSymbol (symbolId))
			{
				foreach (int f in fixedSymbol [index].Symbols()) {
					if (!global::SlotMachineInfo.Symbol.Symbol.IsWildExceptSymbol(f)) {
						return MatchSuccess;
					}
				}						
			}
			return MatchFail;
		}

		/// <summary>
		/// Succeeds on the first pair where a listed symbol equals a candidate, or where the listed
		/// symbol is not wild-excepted and the candidate is wild.
		/// </summary>
		public int CheckMatchable(int index, int[] symbolIds)
		{
			if (fixedSymbol [index].IsUndefined ())
			{
				return MatchSkip;
			}
			else
			{
				foreach (int f in fixedSymbol [index].Symbols()) {
					bool isExceptSymbol = global::SlotMachineInfo.Symbol.Symbol.IsWildExceptSymbol(f);
					foreach (int symbolId in symbolIds) {
						if (f == symbolId)
						{
							return MatchSuccess;
						}
						else if (!isExceptSymbol && global::SlotMachineInfo.Symbol.Symbol.IsWildSymbol (symbolId))
						{
							return MatchSuccess;
						}
					}
				}
			}
			return MatchFail;
		}

		/// <summary>
		/// Smallest reward key, capped at the reel count: five reels and keys {3, 4, 5} give 3, and
		/// an empty table gives 5.
		/// </summary>
		public int MinimumCount()
		{
			int minimum = fixedSymbol.Length;
			foreach (int key in rewardData.Keys)
			{
				if (key < minimum)
					minimum = key;
			}
			return minimum;
		}
		
		public static bool IsFixedReel(string ruleType)
		{
			// Returns false for every rule type, so AddRule takes its union branch whenever more
			// than one name is given.
			return false;
		}

		public override string ToString ()
		{
			System.Text.StringBuilder bd = new System.Text.StringBuilder (rewardType + " - " + ruleType + ", [");
			bool isFirst = true;
			foreach (FixedSymbol symbol in fixedSymbol) {
				if (isFirst) {
					isFirst = false;
				} else {
					bd.Append(", ");
				}
				bd.Append(symbol.ToString());
			}
			bd.Append ("], [");
			foreach (KeyValuePair<int, long> data in rewardData) {
				bd.Append("{" + data.Key + ", " + data.Value + "}");
			}
			bd.Append ("]");
			return bd.ToString();
		}
	}
	
	public class SymbolHitRule
	{
		int reelWidth;
		int reelHeight;
		Dictionary<string, List<SymbolHitRuleInfo>> rewardMap;
		
		public SymbolHitRule()
		{
		}

		public SymbolHitRule(int reelWidth, int reelHeight)
		{
			this.reelWidth = reelWidth;
			this.reelHeight = reelHeight;
			if (rewardMap == null)
				rewardMap = new Dictionary<string, List<SymbolHitRuleInfo>>();
			else
			{
				foreach (var infoList in rewardMap.Values)
					if (infoList != null)
						infoList.Clear();
				
				rewardMap.Clear();
			}
		}

		public void AddRule(string ruleType, string symbols, List<int> fixedReel, string rewardType, Dictionary<int, long> rewardValue)
		{
			FixedSymbol[] fr = new FixedSymbol[reelWidth];
			
			string[] symbolNames = symbols.Split(new char[]{',', ' '}, StringSplitOptions.RemoveEmptyEntries);

			if (fixedReel == null) {
				fixedReel = new List<int>(reelWidth);
				for (int i = 0; i < reelWidth; i++) {
					fixedReel.Add (i);
				}
			}
			int index;
			if (symbolNames.Length > 1 && !SymbolHitRuleInfo.IsFixedReel(ruleType))
			{
				// Union branch: each listed reel accepts any of the names. With five reels,
				// "seven, bar1" and fixedReel [0, 2] let reels 0 and 2 match either symbol, while
				// reels 1, 3 and 4 are skipped.
				for (int s = 0; s < reelWidth; s++)
				{
					index = fixedReel.IndexOf(s);
					if (index >= 0) {
						foreach (string symbol in symbolNames)
						{
							if (fr[s] == null) {
								fr[s] = new FixedSymbol(global::SlotMachineInfo.Symbol.Symbol.GetSymbolWithName (symbol).id);
							} else {
								fr[s].Append(global::SlotMachineInfo.Symbol.Symbol.GetSymbolWithName (symbol).id);
							}
						}
					} else {
						fr[s] = FixedSymbol.Undefined;
					}
				}
			}
			else
			{
				for (int s = 0; s < reelWidth; s++)
				{
					index = fixedReel.IndexOf(s);
					if (index >= 0) {
						// A single name applies to every listed reel; otherwise the n-th listed
						// reel takes the n-th name, read at the reel's position in fixedReel.
						if (symbolNames.Length == 1)
						{
							fr[s] = new FixedSymbol(global::SlotMachineInfo.Symbol.Symbol.GetSymbolWithName(symbolNames[0]).id);
						} else {
							fr[s] = new FixedSymbol(global::SlotMachineInfo.Symbol.Symbol.GetSymbolWithName(symbolNames[index]).id);
						}
					} else {
						fr [s] = FixedSymbol.Undefined;
					}
				}
			}
			
			SymbolHitRuleInfo hit = new SymbolHitRuleInfo(ruleType, fr, rewardType, rewardValue);
			
			if (!rewardMap.ContainsKey(rewardType))
				rewardMap[rewardType] = new List<SymbolHitRuleInfo>();
			rewardMap[rewardType].Add(hit);
		}
		
		public List<SymbolHitRuleInfo> GetRuleWithRewardType(string type)
		{
			// Returns the stored list itself, so changes made by callers reach the map; null when
			// the type has no rules.
			if (rewardMap.ContainsKey(type))
				return rewardMap[type];
			return null;
		}
	}
}
