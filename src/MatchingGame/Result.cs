/*
 * Prize pairs a type name, "mini" by default, with a count that starts at zero. Result's
 * constructor builds a fixed ten-prize sequence in set order and copies it into prizeList, so
 * every Result starts with the same list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MatchingGame
{
    public class Prize
    {
        public Prize()
        {
            type = "mini";
        }

        public Prize(string _type)
        {
            type = _type;
        }

        public string type { get; set; }
        public int count { get; set; }
    }

    public class Result
    {
        public Result()
        {
            List<Prize> _list = new List<Prize>();
            _list.Add(new Prize("mini"));
            _list.Add(new Prize("mega"));
            _list.Add(new Prize("mega"));
            _list.Add(new Prize("mini"));
            _list.Add(new Prize("minor"));
            _list.Add(new Prize("unlock"));

            _list.Add(new Prize("major"));
            _list.Add(new Prize("major"));

            _list.Add(new Prize("unlock"));

            _list.Add(new Prize("mini"));


            prizeList = new List<Prize>();

            for (int i = 0; i < _list.Count; i++)
            {
                prizeList.Add(_list[i]);
            }
        }

        public List<Prize> prizeList { get; set; }
    }
}
