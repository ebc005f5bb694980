/*
 * Inspector-serializable pairs: a sound effect name with its clip, and a toggle button with its
 * event and key.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BestHTTP;
using LitJson;

[Serializable]
public struct SoundEffectInfo
{
    public String name;
    public AudioClip clip;
}

[Serializable]
public struct ToggleButtonAction
{
    public ToggleButton button;
    public ToggleEvent onToggle;
    public String key;
}
