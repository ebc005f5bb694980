/*
 * Holds one slot machine's configuration and per-spin state. Setup resets counters, then builds
 * from a SlotMachineInfo the window sizes, bet table, shared symbol registry, pay lines (listed,
 * or generated for ways play), virtual reels per reel type, transform settings and hit rules,
 * after which PostSetup sizes the per-spin arrays from the window. The bet and line methods cycle
 * indexes within betTable and payLineCount, and StartSpin and EndSpin toggle isIdle while spending
 * free games before auto spins.
 */
using UnityEngine;
using System.Collections.Generic;
using SlotMachineInfo.TransformSymbol;
using SlotMachineInfo.Rule;
using System;

public class SlotMachine
{
	public string type;
	public string version;
	public string title;
	
	public string bonusGame;

	// betting
	public int[] totalLine;
	public int maxLine;
	public int totalReel;
	public int payLineCount;
	public int betMultiplier;
	
	public long[] betTable;
	public int[,] payLine;	// [line id][reel id] = symbol row index
	
	// jackpot
	public long[] jackpotSection;
	
	// reels defined by reel type (e.g. basic, fever, bonus)
	// [refered virtual reel][reel id] = VirtualReel
	public Dictionary<string, VirtualReel[]> virtualReels;
	
	// Transform
	public SlotMachineInfo.TransformSymbol.SymbolTransform symbolTransform;
	
	// hit rule
	public SymbolHitRuleV2 hitRules;
	public int maxLvForBabySpin = int.MaxValue;

	public bool symbolTransformIsNext { get { return (symbolTransform.transformTurn == "next"); } }	
	
	#region state
	public string nextReelType; //< next > 조건 처리를 위해서 long chance 가 시작 되에 설정.
	public string nextRuleType; //< next > 조건 처리를 위해서 long chance 가 시작 되에 설정.
	
	public int betIndex;
	/// <summary>
	/// bet is the current bet table entry and totalBet scales it by betMultiplier;
	/// minimumBettingValue uses entry 0 the same way.
	/// </summary>
	public long bet { get { return betTable[betIndex]; } }
	public long totalBet { get { return bet * betMultiplier; } }
	
	public int lines;    

    public int freeGame;
	public int freeGameTotal;	// 자유 게임의 종류가 여러개 일 때 남은 자유 게임의 조회
	public int multiplier;

    public int autoSpin { get; private set; }
    public bool isAuto { get { return autoSpin > 0; } }

    public bool isIdle;

    public bool bonusGameOn;
    public bool jackpotGameOn;
    public bool symbolTransformOn;
	public bool isFreeGameChoiceState;
	public bool isFeatureEnd;
    public bool freeSpinOn { get { return symbolTransformOn && symbolTransform.freeSpin; } }

	public int[] reelIndex;
	public int[][] reelSymbol;

	public long totalWin;
	public long totalWinCoins;
	public long totalWinCoinsBase;
	public long jackpotWinCoins;
	public long bonusWinCoins;

	public bool isJackpot { get { return jackpotWinCoins > 0; } }

	public bool[] feverSwitch;

	public static string[] RuleTypeName = new string[] { "ContinuousHit", "WaysContinuousHit", "WindowAppear", "PlayLineAppear" };

	// Hit Info List
	public List<Dictionary<string, object>> hitInfo;
	public List<Dictionary<string, object>> hitScatterInfo;
	public List<Dictionary<string, object>> hitScatterChoiceInfo;
	public List<Dictionary<string, object>> hitBonusInfo;
	public bool hasHitInfo { get { return hitInfo != null && hitInfo.Count > 0; } }
	#endregion state

	public SpinResult_BurningTime BurningTime { get; set; }

	public long minimumBettingValue {
		get {
			return betTable[0] * betMultiplier;
		}
	}

	// Init method
	void Init()
	{
		betIndex = 0;
		lines = 1;
		freeGame = 0;
		freeGameTotal = 0;
		multiplier = 1;

		autoSpin = 0;

		isIdle = true;

		bonusGameOn = false;
		jackpotGameOn = false;		
		isFreeGameChoiceState = false;
		isFeatureEnd = false;

		totalWin = 0;

		symbolTransform = null;
	}

	// Settings
    public void Setup(SlotMachineInfo.SlotMachineInfo info)
    {
		Init();
		
		if (info != null)
		{
			// information
			type = info.type;
            this.version = info.version;
			title = info.title;
			
            this.bonusGame = info.BonusGame;

			// The reel count is the number of window columns, and maxLine becomes the tallest
			// column's row count.
			totalReel = info.WindowSize.custom.Count;
			totalLine = new int[totalReel];
			for(int i=0; i<totalReel; i++)
			{
				totalLine[i] = info.WindowSize.custom[i];
				if(totalLine[i] > maxLine) maxLine = totalLine[i];
			}
			
			// betting
			betTable = new long[info.BettingCost.section.Count];
			for(int i=0; i<betTable.Length; i++){
                betTable[i] = info.BettingCost.section[i];
            }
			
			// set symbols
		    SlotMachineInfo.Symbol.Symbol.Init();
			foreach(SlotMachineInfo._Symbol symbolInfo in info.Symbols)
			{
				SlotMachineInfo.Symbol.Symbol.AddSymbol(symbolInfo.id, symbolInfo.symbol, symbolInfo.type, symbolInfo.size);
			}

			if(!string.IsNullOrEmpty(info.ExceptWildSymbol))
			{
				// Names may be separated by commas or spaces; empty entries are dropped.
				SlotMachineInfo.Symbol.Symbol.SetExceptWildSymbols(info.ExceptWildSymbol.Split(new char[] { ',', ' '}, StringSplitOptions.RemoveEmptyEntries));
			}
			
			// pay lines
			string[] lineDef;
			// Each line string holds one row index per reel, and the payLine row written is the
			// line's id, not its list position.
			if(info.PayLines != null)
			{
	            payLineCount = info.PayLines.Count;

				this.payLine = new int[payLineCount, totalReel];
				for(int i=0; i<payLineCount; i++)
				{
					lineDef = info.PayLines[i].line.Split(new char[] { ',' });
					for(int j=0; j<totalReel; j++)
					{
						payLine[info.PayLines[i].id, j] = int.Parse(lineDef[j]);
					}
				}
			}
			else if(info.BasicPlay.method.Equals("ways"))
			{
				payLineCount = 1;
				for(int i=0; i<totalReel; i++)
				{
					payLineCount *= info.WindowSize.custom[i];
				}
				payLine = new int[payLineCount, totalReel];
				MakeAllWaysPayLine();
			}
			
			betMultiplier = info.BasicPlay.GetDefaultBetMultiplier();
			
			// set reels
			virtualReels = new Dictionary<string, VirtualReel[]>();
			VirtualReel[] machineReels;
			string reelString;
			// Each reel type gets one VirtualReel per column, its strip of symbol ids resolved
			// from names and its spin flag read per column.
			foreach(string reelType in info.ContainingReelTypes())
			{
				machineReels = new VirtualReel[totalReel];
				for(int i=0; i< totalReel; i++){
					reelString = info.GetReelString(reelType, i);
					lineDef = reelString.Split(new char[]{',', ' '}, StringSplitOptions.RemoveEmptyEntries);
					
					List<int> definition = new List<int>(lineDef.Length);
					foreach(string name in lineDef)
					{
						definition.Add(SlotMachineInfo.Symbol.Symbol.GetSymbolWithName(name).id);
					}
					
					machineReels[i] = new VirtualReel();
					machineReels[i].reel = definition.ToArray();
					machineReels[i].spin = info.IsSpinEnable(reelType, i);
				}
				virtualReels.Add(reelType, machineReels);
			}
			
			// symbol transform
			if(info.TransformSymbol != null)
			{
				symbolTransform = new SlotMachineInfo.TransformSymbol.SymbolTransform();
				symbolTransform.freeSpin = info.TransformSymbol.freeSpin;
				symbolTransform.transformTurn = info.TransformSymbol.transformTurn;
				symbolTransform.accumulate.scope = info.TransformSymbol.accumulateScope;
			}
			
			// set reel hit rules
			hitRules = new SymbolHitRuleV2();
			foreach(SlotMachineInfo._Reel machineReel in info.Reels)
			{
				hitRules.AddReel(machineReel.type, machineReel.rules);
			}
			
			// set rules
			foreach (SlotMachineInfo._Rule rule in info.Rules)
			{
				foreach(SlotMachineInfo.Rule.SymbolHitRuleInfoV2 hitRule in rule.HitRuleInfos())
				{
					hitRules.AddRule(hitRule);
				}
			}

			this.maxLvForBabySpin = info.maxLevelForBabySpin;

			// PostSetup runs last because it needs payLineCount and totalLine.
			PostSetup();
		}
    }
	
	void PostSetup()
	{
		// Lines start at the maximum; reelSymbol is jagged so each column has its own row count.
		lines = payLineCount;
		reelIndex = new int[totalReel];
		reelSymbol = new int[totalReel][];
		for(int i=0; i<totalReel; i++)
		{
			reelSymbol[i] = new int[totalLine[i]];
		}	
		feverSwitch = new bool[totalReel];
	}
			
	// Betting methods
	public void PlusBet() { betIndex = (betIndex+1) % betTable.Length; }
	/// <summary>
	/// Adding len before the modulo keeps the operand non-negative, so index 0 with five entries
	/// wraps to 4.
	/// </summary>
	public void MinusBet() { int len = betTable.Length; betIndex = (betIndex+len-1) % len; }
	/// <summary>
	/// Scans upward and stops at the first entry whose cost exceeds credit, so with an ascending
	/// table the index is the largest affordable one. Example: table {10, 20, 50}, multiplier 2,
	/// credit 45 gives costs 20, 40, 100 and index 1; if even entry 0 costs too much, the index
	/// stays 0.
	/// </summary>
	public void MaxBet(long credit) {
        betIndex = 0;
        for (int i = 0; i < betTable.Length; i++)
        {
            if (betTable[i] * betMultiplier > credit) {
                break;
            }
            betIndex = i;
        }
	}

    /// <summary>
    /// Same scan as MaxBet, but returns the cost instead of moving the index, and 0 when no entry
    /// is affordable.
    /// </summary>
    public long CheckMaxBetCoin(long credit)
    {
        long maxBetCoin = 0;

        for (int i = 0; i < betTable.Length; i++)
        {
            if (betTable[i] * betMultiplier > credit)
            {
                break;
            }

            maxBetCoin = betTable[i] * betMultiplier;            
        }

        return maxBetCoin;
    }

	/// <summary>
	/// Same as MaxBet, with the limit being the smaller of credit and the previous bet.
	/// </summary>
	public void BestBet(long credit, long lastBet)
	{
		betIndex = 0;
		long tempBet = Math.Min(credit, lastBet);
		for(int i=0; i<betTable.Length; i++)
        {
            if(betTable[i] * betMultiplier > tempBet)
            {
                break;
            }
            betIndex = i;
		}
	}

	// Payline methods
    public void PlusLine() { lines = (lines%payLineCount) + 1; }
    /// <summary>
    /// Lines run from 1 to payLineCount and wrap both ways; with 20 lines, MinusLine from 1 gives
    /// (19 % 20) + 1 = 20 and from 5 gives 4.
    /// </summary>
    public void MinusLine() { lines = ((lines + payLineCount - 2) % payLineCount) + 1; }
    public void MaxLine() { lines = payLineCount; }
    public void startAutoSpin(int _autoSpin) { autoSpin = _autoSpin; }
    public void stopAutoSpin() { autoSpin = 0; }

    /// <summary>
    /// While free spins are on neither counter drops; otherwise a pending free game is spent before
    /// an auto spin.
    /// </summary>
    public void StartSpin()
    {
		isIdle = false;
		
		totalWin = 0;

		if (!freeSpinOn)
		{
			if (freeGame > 0)
			{
				freeGame--;
			}
			else if (autoSpin > 0)
			{
				autoSpin--;
			}
		}
    }

    public void EndSpin()
    {
        isIdle = true;
    }

	public int ReelIndex(int col)
	{
		return reelIndex[col];
	}

	/// <summary>
	/// Out-of-range rows or columns return -1 rather than throwing.
	/// </summary>
	public int ReelSymbol(int row, int col){
		if(col < 0 || col >= reelSymbol.Length) return -1;
		if(row < 0 || row >= reelSymbol[col].Length) return -1;
		return reelSymbol[col][row];
	}

	public bool IsFeverReel( int index )
	{
		if( feverSwitch[index] )
			return true;

		return false;
	}
	
	int MakeAllWaysPayLine(int lineId = 0, int column = 0)
	{
		// last column

		if(column >= totalReel)
		{
			// record payline
			
			lineId++;
			if(lineId < payLineCount)
			{
				for(int i=0; i<totalReel; i++)
				{
					payLine[lineId, i] = payLine[lineId-1, i];
				}
			}

			return lineId;
		}
		else
		{
			// recursion to next column

			for(int i=0; i<totalLine[column]; i++)
			{
				payLine[lineId, column] = i;
				lineId = MakeAllWaysPayLine(lineId, column+1);
			}
		}
		
		return lineId;
	}
}
