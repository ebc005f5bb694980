/*
 * StartGame stores a finish callback and a data object; QuitGame runs that callback if one was
 * given. Subclasses can override both.
 */
using UnityEngine;
using System;

public class ExtraGame : MonoBehaviour {
    private Action endCallback;

    protected object gameData;

    public virtual void StartGame(Action callback, object _param)
    {
        endCallback = callback;
        gameData = _param;
    }

    public virtual void QuitGame()
    {
        if(endCallback != null) endCallback();
    }
}
