using UnityEngine;
using LitJson;

public class ResultDebugginScript : MonoBehaviour 
{
    /// <summary>
    /// 디버그용 슬롯 머신 결과 파싱
    /// </summary>
    /// <param name="_st">Json 문자열</param>
    /// <returns>JSonData</returns>
    public static JsonData ParseDebugResult(string _st)
    {
        if (_st == null) return null;
        // An empty string returns null rather than being handed to the parser.
        if (_st.Length <= 0) return null;
        // JsonMapper throws on malformed input; no exception is caught here.
        JsonData jd = JsonMapper.ToObject(_st);
        return jd;
    }
}
