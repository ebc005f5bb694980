// Stand-in for Unity's engine (AndroidJavaObject, AndroidJavaClass): a plain device stand-in; there
// is no Java side, so calls do nothing and return the type's default. Static calls are noted in
// StaticCalls (stand-in only), as a device call may be the only place a job's value goes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Stand-in only: "class.method" and the arguments of each static call made.</summary>
        public static readonly List<KeyValuePair<string, object[]>> StaticCalls = new List<KeyValuePair<string, object[]>>();

        internal string m_ClassName;

        public void CallStatic(string methodName, params object[] args)
        {
            StaticCalls.Add(new KeyValuePair<string, object[]>(m_ClassName + "." + methodName, args));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default;

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            m_ClassName = className;
        }
    }
}
