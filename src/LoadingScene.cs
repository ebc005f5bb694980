/*
 * Clears the downloaded textures when the loading scene starts.
 */
using UnityEngine;

public class LoadingScene : MonoBehaviour {


	void Start () {
        SingletonPattern.Singleton<DownLoadTexture>.Instance.TexturesRemove();
    }
}
