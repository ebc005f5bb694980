/*
 * Parses a jackpot list into a map from name to value. Each value is either a fixed coin amount or
 * a multiplier, and isMultiplier turns true if any entry uses a unit other than coin.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace SlotMachineJackpot
{
    public class SlotMachineJackpotInfo
    {
        public bool hasJackpot {get;set;}
        public Dictionary<string, double> list {get;set;}
        public bool isMultiplier {get; private set;}

        public static SlotMachineJackpotInfo Parse(JsonData json)
        {
            SlotMachineJackpotInfo res = new SlotMachineJackpotInfo();
            if(json != null)
            {
                res.hasJackpot = (bool) json["hasJackpot"];
                res.list = new Dictionary<string, double>();
                // A separate copy of the list, used to index entries by key.
                JsonData dic = JsonMapper.ToObject(json["list"].ToJson());

                foreach (string key in json["list"].Keys)
                {
                    double value;

                    JsonData value_json = dic[key];
                    // A non-coin unit marks the whole info as multiplier-based and keeps a
                    // fractional value. Coin amounts must parse as whole Int64 numbers before
                    // being converted to double.
                    if(value_json.Keys.Contains("unit") && !((string)value_json["unit"]).Equals("coin"))
                    {
                        res.isMultiplier = true;
                        value = Double.Parse((string) value_json["accPrize"]);
                    }
                    else
                        value = Convert.ToDouble(Int64.Parse((string) value_json["accPrize"]));
                    res.list.Add(key, value);
                }
            }
            return res;
        }
    }
}
