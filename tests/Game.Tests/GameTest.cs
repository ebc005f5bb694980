using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO;
using Facebook.Unity;
using StandIn.GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Each test gets a fresh engine world, the player's build list and address map, and its own game
/// server stand-in.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly Server Server;
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        Engine.Reset();
        NoticeHub.Reset();
        StandInUser.Reset();
        Server = Server.Start(seed: 7);
        Player.MapAddresses(Server.Url);
        Player.RegisterBuildList();
        Engine.LogWritten += OnLog;
        Prefab("Common/Pop_Loading", typeof(PopUp_Loading));
        WhenSceneLoads(name => SceneContent());
    }

    /// <summary>
    /// Content the scenes hold, given after each load (and by a test that builds roots itself):
    /// popups sit on a canvas under a cover that is an Image, and Title's effect player has a
    /// clip for each effect.
    /// </summary>
    protected static void SceneContent()
    {
        PopupManager popups = PopupManager.Instance;
        if (popups != null && popups.GetComponent<Canvas>() == null)
        {
            popups.gameObject.AddComponent<Canvas>();
            Get<GameObject>(popups, "PopBackCover").AddComponent<UnityEngine.UI.Image>();
        }
        if (SoundHelper._instance != null && SoundHelper._instance.soundEffectClip.Length == 0)
            SoundHelper._instance.soundEffectClip = new AudioClip[(int)SoundHelper.FX_ID.SOUND_EFFECT_SIZE];
    }

    readonly List<Action<string>> sceneHooks = new List<Action<string>>();

    /// <summary>Runs after each scene load (after Awake, before Start), for this test only.</summary>
    protected void WhenSceneLoads(Action<string> hook)
    {
        sceneHooks.Add(hook);
        Engine.SceneLoaded += hook;
    }

    void OnLog(string line) { lock (Log) Log.Add(line); }

    public void Dispose()
    {
        Engine.LogWritten -= OnLog;
        foreach (Action<string> hook in sceneHooks) Engine.SceneLoaded -= hook;
        Server.Stop();
    }

    /// <summary>Steps frames until done holds; fails the test after maxFrames.</summary>
    protected static void StepUntil(Func<bool> done, int maxFrames = 900)
    {
        Assert.True(Engine.StepUntil(done, 1f / 30f, maxFrames), "timed out waiting");
    }

    protected static void Steps(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step();
    }

    protected static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>Loads a scene as the game would and steps until it is up.</summary>
    protected static void LoadScene(string name)
    {
        SceneManager.LoadScene(name);
        StepUntil(() => ActiveScene == name);
        Steps(2);
    }

    /// <summary>Guest login through the game's own code, from the Title scene to the Lobby.</summary>
    protected void GuestLoginToLobby()
    {
        LoadScene("Title");
        StepUntil(() => ActiveScene == "Login");
        Steps(2);
        LoginScene login = UnityEngine.Object.FindObjectOfType<LoginScene>();
        Set(Get<LoadingProgress>(login, "statusText"), "messages", new[] { "Loading" });
        login.GuestLogin();
        StepUntil(() => ActiveScene == "Lobby");
        Steps(5);
    }

    /// <summary>
    /// Registers a stand-in prefab for a Resources path (prefabs are not in the source): an
    /// object carrying the given component, its serialized fields filled as a scene's would be.
    /// </summary>
    protected static GameObject Prefab(string path, Type component) => Engine.RegisterPrefab(path, component);

    /// <summary>Sets a serialized field as the scene would have.</summary>
    protected static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        System.Reflection.FieldInfo info = null;
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        Assert.NotNull(info);
        info.SetValue(target, value);
    }

    protected static T Get<T>(object target, string field)
    {
        var type = target.GetType();
        System.Reflection.FieldInfo info = null;
        for (; info == null && type != null; type = type.BaseType)
            info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        Assert.NotNull(info);
        return (T)info.GetValue(target);
    }

    protected string[] Errors()
    {
        lock (Log) return Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToArray();
    }
}
