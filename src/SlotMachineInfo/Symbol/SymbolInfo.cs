/*
 * Describes one registered symbol by id, name, type and size; the Is methods compare type to an
 * exact lowercase word, and a null or empty type matches none.
 */
using System;

namespace SlotMachineInfo.Symbol
{
	public class SymbolInfo
	{
		public SymbolInfo() {}
		public SymbolInfo(int _id, string _name, String _type, int _size)
		{
			id = _id;
			name = _name;
			type = _type;
			size = _size;
		}

		public int id { get; set; }
		public string name { get; set; }
		public string type { get; set; }
		public int size { get; set; }

		public bool IsWild()
		{
			return string.IsNullOrEmpty(type) == false && type.CompareTo("wild") == 0;
		}

		public bool IsScatter()
		{
			return string.IsNullOrEmpty(type) == false && type.CompareTo("scatter") == 0;
		}

		public bool IsBonus()
		{
			return string.IsNullOrEmpty(type) == false && type.CompareTo("bonus") == 0;
		}
	}
}
