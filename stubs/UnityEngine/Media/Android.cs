// Stand-in for Unity's engine (AndroidJavaObject, AndroidJavaClass): a plain device stand-in; there
// is no Java side, so calls do nothing and return the type's default.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public void CallStatic(string methodName, params object[] args)
        {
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
        }
    }
}
