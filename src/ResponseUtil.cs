/*
 * Unpacks a server JSON reply into its code, optional message and optional data, with helpers that
 * read a number stored as either int or long.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ResponseUtil
{
    const int SUCCESS = 0;

    public int code = 0;
    public string codeMessage = string.Empty;
    public JsonData data;

    public ResponseUtil(JsonData _responseData)
    {
        code = (int)_responseData["code"];

        codeMessage = string.Empty;
        // The message is read only when the reply is an object holding "code_msg"; otherwise it
        // stays empty.
        if (_responseData is IDictionary && ((IDictionary)_responseData).Contains("code_msg"))
        {
            codeMessage = ((IDictionary)_responseData)["code_msg"].ToString();
        }

        if (_responseData.Keys.Contains("data"))
            data = _responseData["data"];
    }

    public bool IsSuccess
    {
        get
        {
            return code == SUCCESS;
        }
    }

    //int value를 읽어서 long을 리턴하거나 long으로 저장된 값이면 long으로 리턴하는것에 사용
    public static long IntOrLongToLong(JsonData _data)
    {
        if (_data.IsInt)
            return (int)_data;
        else
            return (long)_data;
    }

    public static long IntOrLongToLong(object _data)
    {
        // Checks the boxed runtime type by name: Int32 unboxes as int and widens, anything else
        // must be a boxed long.
        if (_data.GetType().Name == "Int32")
            return (int)_data;
        else
            return (long)_data;
    }
}
