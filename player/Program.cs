// The start: a console program standing in for the Unity player. It starts the game server
// stand-in (or uses GAME_SERVER_URL), points the addresses the code names at it, registers the
// build list, loads Title and steps frames in real time, printing what the game logs, scene loads,
// missing resources and the requests the server stand-in answers. Typed lines stand in for taps and keys.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Player
{
    /// <summary>The machine scenes, each named after its main script.</summary>
    public static readonly string[] Machines =
    {
        "BellClassic", "ChicagoGangsters", "ClassicGameScene", "DancingParty", "DazzlingCoin",
        "GoldRushGameScene", "LuckyWheelWannaBell", "MagicShowScene", "ManOfJungle", "MonsterPicnic",
        "NeonSeven", "Neverland", "RoseGarden", "Slot21th", "TreasureHunterScene", "TripleGoldScene",
        "UnderTheSea", "WildWest",
    };

    /// <summary>
    /// Scene name -> its main script, PopupManager where the scene reaches it, SoundHelper, the
    /// effect player that Title leaves for every later scene, and CommonUiCanvas, the shared canvas
    /// that holds the jackpot notices; each scene with the content it holds, and each prefab the game loads.
    /// GoldRush's jackpot scene holds the matching game (the chests). AssetBundleBt is the developers'
    /// bundle panel, a scene the game's own flow does not open.
    /// </summary>
    public static void RegisterBuildList()
    {
        Engine.RegisterScene("Title", TitleContent, typeof(Title), typeof(PopupManager), typeof(SoundHelper));
        Engine.RegisterScene("Login", roots => { PopupContent(roots); LoadingBars(roots, "Loading"); }, typeof(LoginScene), typeof(PopupManager));
        Engine.RegisterScene("Loading", typeof(LoadingScene), typeof(ProgressBar));
        Engine.RegisterScene("Lobby", roots =>
        {
            PopupContent(roots);
            LobbyContent(roots);
            ShopLobbyContent(roots);
            MetaLobbyContent(roots);
        }, typeof(LobbyScene), typeof(PopupManager), typeof(CommonUiCanvas));
        foreach (string machine in Machines)
            Engine.RegisterScene(machine, roots => { PopupContent(roots); MachineContent(machine, roots); },
                typeof(Game).Assembly.GetType(machine), typeof(PopupManager), typeof(CommonUiCanvas));
        Engine.RegisterScene("JP_GoldRush", MatchingGameContent, typeof(MatchingGame.MatchingGame));
        Engine.RegisterScene("AssetBundleBt", AssetBundleBtContent, typeof(TELVINIX.AssetBundleBt));
        SessionPrefabs();
        LobbyPrefabs();
        MachinePrefabs();
        ShopPrefabs();
        MetaPrefabs();
    }

    /// <summary>Points the addresses the code names at the game server stand-in.</summary>
    public static void MapAddresses(string serverUrl)
    {
        Engine.AddressMap["https://game.example"] = serverUrl;
        Engine.AddressMap["https://chat.example"] = serverUrl;
        Engine.AddressMap["http://192.168.100.20"] = serverUrl;
        Engine.AddressMap["https://play.google.com"] = serverUrl;
    }

    public static int Main()
    {
        StandIn.GameServer.Server server = null;
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (string.IsNullOrEmpty(url))
        {
            server = StandIn.GameServer.Server.Start();
            url = server.Url;
        }
        Console.WriteLine("[player] game server: " + url);
        MapAddresses(url);
        Engine.LogWritten += line => Console.WriteLine(line);
        Engine.SceneLoaded += name => Console.WriteLine("[scene] " + name);
        Engine.ResourceMissing += path => Console.WriteLine("[missing resource] " + path);
        RegisterBuildList();
        SceneManager.LoadScene("Title");

        var input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        int printed = 0;
        while (!Engine.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (server != null)
                lock (server.RequestLog)
                    for (; printed < server.RequestLog.Count; printed++) Console.WriteLine("[server] " + server.RequestLog[printed]);
            Engine.Step((float)Math.Min(now - last, 0.1));
            last = now;
            if (now >= waitUntil)
            {
                if (input.IsCompleted) break;
                if (input.TryTake(out string command))
                {
                    if (!Run(command.Trim(), ref waitUntil, now)) break;
                }
            }
            Thread.Sleep(15);
        }
        Console.WriteLine("[player] quit");
        if (server != null) server.Stop();
        return 0;
    }

    static bool Run(string command, ref double waitUntil, double now)
    {
        string[] words = command.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "quit":
                return false;
            case "back":
                Engine.PressKey(KeyCode.Escape);
                break;
            case "wait":
                waitUntil = now + (words.Length > 1 ? double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1);
                break;
            case "tree":
                foreach (GameObject root in Engine.RootObjects)
                    Print(root.transform, 0);
                break;
            case "send":
                if (words.Length < 3) { Console.WriteLine("[player] send <object> <method> [arg]"); break; }
                GameObject target = Engine.RootObjects.Select(r => FindActive(r.transform, words[1])).FirstOrDefault(t => t != null);
                if (target == null) Console.WriteLine("[player] no active object " + words[1]);
                else if (words.Length > 3) target.SendMessage(words[2], words[3]);
                else if (TakesPointerData(target, words[2])) target.SendMessage(words[2], new PointerEventData(null));
                else target.SendMessage(words[2]);
                break;
            default:
                Console.WriteLine("[player] commands: send <object> <method> [arg], back, tree, wait <s>, quit");
                break;
        }
        return true;
    }

    /// <summary>Whether a handler of the object takes pointer event data, as a tap hands it.</summary>
    static bool TakesPointerData(GameObject target, string method) =>
        target.GetComponents<MonoBehaviour>().Select(c => c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .Any(m => m != null && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(PointerEventData)));

    /// <summary>The active object of that name, or at that "A/B/C" path, in the hierarchy under t.</summary>
    static GameObject FindActive(Transform t, string name)
    {
        if (!t.gameObject.activeInHierarchy) return null;
        int slash = name.IndexOf('/');
        if (slash > 0)
        {
            if (t.name != name.Substring(0, slash)) return t.Cast<Transform>().Select(c => FindActive(c, name)).FirstOrDefault(g => g != null);
            Transform found = t.Find(name.Substring(slash + 1));
            return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
        }
        if (t.name == name || t.name == name + " singleton") return t.gameObject;
        foreach (Transform child in t)
        {
            GameObject found = FindActive(child, name);
            if (found != null) return found;
        }
        return null;
    }

    static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var line = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
        Text text = t.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text)) line.Append(" \"").Append(text.text).Append('"');
        Console.WriteLine(line);
        foreach (Transform child in t) Print(child, depth + 1);
    }
}
