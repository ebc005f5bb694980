/*
 * Keeps a static registry of slot symbols that the rule classes look up by id, name or type. Init
 * must run before AddSymbol, since it creates the maps; calling it again empties them and resets
 * the largest size to 1. AddSymbol fills all three maps and widens largestSymbolSize. The Is...
 * checks read the maps directly through their indexers.
 */
using System.Collections.Generic;

namespace SlotMachineInfo.Symbol
{
	public class Symbol
	{
		public static string	WILD					= "wild";
		public static string	WILD1					= "wild1";
		public static string	WILD2					= "wild2";
		public static string	WILD3					= "wild3";
		public static string	WILD4					= "wild4";
		public static string	WILD_RESPIN_X1			= "wild_respin_x1";
		public static string	WILD_RESPIN_X2			= "wild_respin_x2";
		public static string	WILD_RESPIN_X5			= "wild_respin_x5";
		public static string	WILD_DOUBLE				= "wild_double";
		public static string	WILD_TRIPLE				= "wild_triple";
		public static string	WILD_X2					= "wildx2";
		public static string	WILD_X3					= "wildx3";
		public static string	WILD_X4					= "wildx4";
		public static string	WILD_X5					= "wildx5";
		public static string	WILD_WHEEL				= "lucky_wheel";

		public static string	SCATTER					= "scat";
		public static string	SCATTER_WHEEL			= "wheel";

		public static string	BONUS1					= "bonus1";
		public static string	BONUS2					= "bonus2";
		public static string	BONUS3					= "bonus3";

		public static string	P1						= "P1";
		public static string	P2						= "P2";
		public static string	P3						= "P3";
		public static string	P4						= "P4";
		public static string	P5						= "P5";
		public static string	P6						= "P6";
		public static string	P7						= "P7";
		public static string	P8						= "P8";
		public static string	P9						= "P9";
		public static string	P10						= "P10";

		public static string	A						= "A";
		public static string	C						= "C";
		public static string	G						= "G";
		public static string	J						= "J";
		public static string	K						= "K";
		public static string	Q						= "Q";
		public static string	W						= "W";

		public static string	TEN						= "ten";
		public static string	NINE					= "nine";

		public static string	SEVEN					= "seven";
		public static string	TRIPLE_SEVEN			= "triple_seven";
		public static string	GOLDEN_SEVEN			= "golden_seven";

		public static string	MULTIPLE_BELL			= "multiple_bell";
		public static string	PLUS_BELL				= "plus_bell";

		public static string	BAR3					= "bar3";
		public static string	BAR2					= "bar2";
		public static string	BAR1					= "bar1";
		
		public static string	GRAPE					= "grape";
		public static string	ORANGE					= "orange";
		public static string	LEMON					= "lemon";
		public static string	CHERRY					= "cherry";

		public static string	JACKPOT					= "jackpot";

		public static string	TRANSFORM_TRIGGER		= "magician";
		public static string	JACKPOT_TRIGGER1		= "jackpottrigger1";
		public static string	JACKPOT_TRIGGER2		= "jackpottrigger2";
		public static string	JACKPOT_TRIGGER3		= "jackpottrigger3";
		public static string	JACKPOT_ENDTRIGGER		= "endJackpot";

		public static string	DUMMY					= "dummy";

		public static string	CROSS					= "cross";

		/** ID를 key로 심볼 정보를 가진 dictionary */
		static Dictionary<int, SymbolInfo>					idMap;
		/** 심볼 이름을 key로 심볼 정보를 가진 dictionary */
		static Dictionary<string, SymbolInfo>				nameMap;
		/** 심볼 타입을 key로 연관 심볼 정보 list를 가진 dictionary */
		static Dictionary<string, List<SymbolInfo>>			typeMap;

		/** wild를 적용하지 않을 symbol id를 가진 list */
		public static List<int>								exceptWildSymbols {get;private set;}
		/** 에셋 중 가장 세로가 긴 심볼의 값 */
		public static int									largestSymbolSize {get;private set;}

		public Symbol() { }

		public static void Init()
		{
			if (idMap == null)
				idMap = new Dictionary<int, SymbolInfo>();
			else
				idMap.Clear();

			if (nameMap == null)
				nameMap = new Dictionary<string, SymbolInfo>();
			else
				nameMap.Clear();

			if (typeMap == null)
				typeMap = new Dictionary<string, List<SymbolInfo>>();
			else
			{
				foreach (var infoList in typeMap.Values)
					if (infoList != null)
						infoList.Clear();

				typeMap.Clear();
			}

			if (exceptWildSymbols == null)
				exceptWildSymbols = new List<int>();
			else
				exceptWildSymbols.Clear();

			largestSymbolSize = 1;
		}

		/// <summary>
		/// Re-adding an id or name replaces the earlier entry in those maps, but the type list
		/// gains another entry each time; a null or empty type leaves the symbol out of typeMap.
		/// </summary>
		public static void AddSymbol(int id, string name, string type, int size = 1)
		{
			SymbolInfo info = new SymbolInfo(id, name, type, size);

			idMap[id] = info;
			nameMap[name] = info;
			if (!string.IsNullOrEmpty (type)) {
				if (!typeMap.ContainsKey(type)) {
					typeMap[type] = new List<SymbolInfo>();
				}
				typeMap[type].Add(info);
			}

			if (size > largestSymbolSize)
				largestSymbolSize = size;
		}

		/// <summary>
		/// Lookups by id, name and type return null when missing. IsWildSymbol, IsScatterSymbol,
		/// IsBonusSymbol and IsEqual instead use dictionary indexers, which throw
		/// KeyNotFoundException for unknown keys.
		/// </summary>
		public static SymbolInfo GetSymbolWithID(int id)
		{
			if (idMap.ContainsKey(id))
				return idMap[id];

			return null;
		}

		public static SymbolInfo GetSymbolWithName(string name)
		{
			if (nameMap.ContainsKey(name))
				return nameMap[name];

			return null;
		}

		/// <summary>
		/// The returned list is the stored one, not a copy.
		/// </summary>
		public static List<SymbolInfo> GetSymbolsWithType(string type)
		{
			if (typeMap.ContainsKey(type))
				return typeMap[type];

			return null;
		}

		public static bool IsWildExceptSymbol(int id)
		{
			// Before Init has created the list this returns false for every id.
			if (exceptWildSymbols != null && exceptWildSymbols.Contains(id))
				return true;

			return false;
		}

		public static bool IsWildSymbol(int id)
		{
			return idMap[id].IsWild();
		}

		public static bool IsScatterSymbol(int id)
		{
			return idMap[id].IsScatter();
		}

		public static bool IsBonusSymbol(int id)
		{
			return idMap[id].IsBonus();
		}

		public static bool IsEqual(int id, string name)
		{
			return id == nameMap[name].id;
		}

		/// <summary>
		/// Appends to the current list without clearing it, so repeated calls accumulate until Init
		/// runs. Every name must already be registered through AddSymbol.
		/// </summary>
		public static void SetExceptWildSymbols(string[] symbolNames)
		{
			foreach (string name in symbolNames)
			{
				exceptWildSymbols.Add(Symbol.GetSymbolWithName(name).id);
			}
		}
	}
}
