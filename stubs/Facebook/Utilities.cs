// Stand-in for Facebook.Unity.Utilities (Facebook SDK for Unity): typed dictionary lookup.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class Utilities
    {
        /// <summary>True when the key is present and its value is a T.</summary>
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            object obj;
            if (dictionary != null && dictionary.TryGetValue(key, out obj) && obj is T)
            {
                value = (T)obj;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
