/*
 * A reel strip of symbol ids with a spin flag; setting reel rebuilds the distinct-symbol list that
 * the ContainsSymbol checks search.
 */
using UnityEngine;
using System.Collections.Generic;

public class VirtualReel
{
	int[] _reel;
	public int[] reel { get { return _reel; } set { 
			_reel = value; 
			symbols = new List<int>();
			foreach(int s in _reel)
			{
				if(!symbols.Contains(s)) symbols.Add(s);
			}
		} 
	}
	List<int> symbols;
	public bool spin;

	public bool ContainsSymbol(int symbol)
	{
		return symbols.Contains(symbol);
	}
	
	public bool ContainsSymbol(int[] symbols)
	{
		foreach(int s in symbols)
		{
			if(this.symbols.Contains(s)) return true;
		}
		return false;
	}
}
