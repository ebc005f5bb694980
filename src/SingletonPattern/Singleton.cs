/*
 * Generic base that gives each MonoBehaviour subclass T one lazily created instance. The first
 * Instance read builds a named GameObject that is kept across scene loads. CurrentInstance reads
 * the slot without creating anything, and Destroy clears the slot so the next Instance read builds
 * a fresh one.
 */
using UnityEngine;

namespace SingletonPattern
{
  //added Monobehaviour to be used in MonoBehaviour class
  public class Singleton<T> : MonoBehaviour where T : Singleton<T>
  {
    private static volatile T _instance = null;
    private static object _lock = new object();


    public static T Instance
    {
      get
      {
        if(_instance == null){
          lock (_lock)
          {

            if(_instance == null){
              GameObject singletonObj = new GameObject();
              _instance = singletonObj.AddComponent<T>();
              singletonObj.name = typeof(T).ToString() + " singleton";
              DontDestroyOnLoad(singletonObj);
            }
          }

        }
        return _instance;
      }
    }

    public static T CurrentInstance{
      get{
        return _instance;
      }
    }

    public void Destroy(){
      _instance = null;
      Destroy(this.gameObject);
    }
  }
}
