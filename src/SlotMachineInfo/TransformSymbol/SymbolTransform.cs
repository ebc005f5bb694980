/*
 * Describes a symbol transformation: a deduplicated set of triggers, a list of name-to-number
 * transform maps, and settings for turn, free spin and accumulation scope.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SlotMachineInfo.TransformSymbol
{
	public class Trigger : Object
	{
		public int symbol;
		public int count;

		// v2
		public string countAt;
		public int index;

		/// <summary>
		/// Leaves countAt null and index 0, the same values AddTrigger defaults to, so both paths
		/// build equal triggers.
		/// </summary>
		public Trigger(int _symbol, int _count)
		{
			symbol = _symbol;
			count = _count;
			countAt = null;
			index = 0;
		}

		public Trigger(int _symbol, int _count, string _countAt, int _index)
		{
			symbol = _symbol;
			count = _count;
			countAt = _countAt;
			index = _index;
		}

		/// <summary>
		/// Compares all four fields; AddTrigger relies on this through List.Contains to skip
		/// duplicates.
		/// </summary>
		public override bool Equals(object o)
		{
			Trigger t = o as Trigger;
			return (symbol == t.symbol) && (count == t.count) && (countAt == t.countAt) && (index == t.index);
		}
	}

	public class SymbolTransform
	{
		public List<Trigger> triggers {get; private set;}
		public List<Dictionary<string, int>>	transforms	{get; private set;}
		public string		transformTurn {get; set;}
		public bool			freeSpin {get; set;}

		public Accumulate	accumulate	{get; set;}

		public SymbolTransform()
		{
			triggers = new List<Trigger>();
			transforms = new List<Dictionary<string, int>>();
			accumulate = new Accumulate();
		}

		/// <summary>
		/// Only the two lists are emptied; transformTurn, freeSpin and accumulate keep their
		/// values.
		/// </summary>
		public void Clear()
		{
			triggers.Clear();
			transforms.Clear();
		}

		public void AddTrigger(int symbol, int count, string countAt = null, int index = 0)
		{
			AddTrigger(new Trigger(symbol, count, countAt, index));
		}

		public void AddTrigger(Trigger trigger)
		{
			if (!triggers.Contains(trigger))
				triggers.Add(trigger);
		}

		public bool IsTrigger()
		{
			// Returns false regardless of the triggers held.
			return false;
		}

		public void AddTransform(Dictionary<string, int> transform)
		{
			transforms.Add(transform);
		}

		public class Accumulate {
			public string scope;

			public Accumulate() {
			}
		}
	}
}
