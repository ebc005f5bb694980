/*
 * Product table root holding the list of items.
 */
using System.Collections.Generic;
using LitJson;

namespace Table
{
	namespace Product
	{
		public class Table
		{
			public List<Item> Items;
		}
	}
}
