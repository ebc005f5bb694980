using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class MachineTests : GameTest
{
    /// <summary>Guest login, then the machine entered through SceneLoader; the scene's missing content
    /// (the reel symbol prefab, GlobalShade and NormalWin prefabs, "SlotBack" and "ReelObjects") is built
    /// as least as GameScene looks it up.</summary>
    GameScene EnterMachine(string type)
    {
        Prefab("GlobalShade", typeof(SpriteRenderer));
        GameObject normalWin = Prefab("NormalWin", typeof(Transform));
        new GameObject("coinText").AddComponent<TextMesh>().transform.SetParent(normalWin.transform);
        // The symbol prefab (active, as prefabs are) and one face per symbol id.
        GameObject holder = new GameObject("SymbolPrefabs");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        GameObject symbol = new GameObject("Symbol");
        symbol.transform.SetParent(holder.transform);
        symbol.AddComponent<NewSymbol>();
        GameObject[] faces = new GameObject[48];
        for (int i = 0; i < faces.Length; i++)
        {
            faces[i] = new GameObject("face" + i);
            faces[i].AddComponent<GeneralSymbol>();
            new GameObject("Symbol").transform.SetParent(faces[i].transform);
            faces[i].transform.SetParent(holder.transform);
        }
        Set(symbol.GetComponent<NewSymbol>(), "symbolPrefabs", faces);

        Engine.RegisterScene(type, typeof(MachineStage), typeof(SlotControlPanel), typeof(Game).Assembly.GetType(type), typeof(PopupManager));
        MachineStage.symbol = symbol;
        GuestLoginToLobby();
        int before = Log.Count;
        SceneLoader.Instance.SelectSlotMachineWithID(SlotMachineManager.Instance.GetMachineId(type));
        StepUntil(() => ActiveScene == type);
        Steps(30);
        lock (Log) Log.RemoveRange(0, before);
        return Object.FindObjectOfType<GameScene>();
    }

    /// <summary>The scene's own objects GameScene finds by name in Awake and Start.</summary>
    class MachineStage : MonoBehaviour
    {
        internal static GameObject symbol;

        void Awake()
        {
            new GameObject("EffectPanel");
            new GameObject("SlotBack");
            new GameObject("ReelObjects");
            foreach (GameObject root in Engine.RootObjects)
            {
                if (root.GetComponent<SlotControlPanel>())
                {
                    // The bottom panel's children it finds by name.
                    foreach (string path in new[] { "TotalBetCoinsPanel/TotalBetCoinsText", "WinCoinsPanel/WinCoinsText" })
                        Child(Child(root, path.Split('/')[0]), path.Split('/')[1], typeof(Text));
                    GameObject auto = Child(root, "AutoSpinButton", typeof(Button));
                    Child(auto, "AutoSpinIcon");
                    Child(auto, "SpinCountText", typeof(Text));
                    Child(root, "SpinCountPanel");
                    foreach (string name in new[] { "AutoSpineButton2", "SpinButton", "StopAutoButton", "PayTableButton" })
                        Child(root, name, typeof(Button));
                }
                GameScene scene = root.GetComponent<GameScene>();
                if (scene)
                {
                    Set(scene, "symbolPrefab", symbol);
                    if (scene is LuckyWheelWannaBell)   // its pay table lamps, one per reward id
                        Set(scene, "HitLists", Enumerable.Range(0, 4).Select(i => Engine.CreateSceneRoot<HitInfoShowObj>()).ToList());
                    // Art and sound the scene lists: a few blank ones where a list is empty.
                    foreach (var f in scene.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    {
                        System.Type e = f.FieldType.GetElementType();
                        if (e == null || !typeof(Object).IsAssignableFrom(e) || typeof(Component).IsAssignableFrom(e) || e == typeof(GameObject)) continue;
                        if (((System.Array)f.GetValue(scene)).Length > 0) continue;
                        System.Array assets = System.Array.CreateInstance(e, 4);
                        for (int i = 0; i < 4; i++) assets.SetValue(System.Activator.CreateInstance(e), i);
                        f.SetValue(scene, assets);
                    }
                    if (scene is RoseGarden)   // normal and bonus backgrounds
                        Set(scene, "BackGround", new[] { new GameObject("Normal"), new GameObject("Bonus") });
                    if (scene is MonsterPicnic)
                    {
                        // 14 small pumpkins and the big one; the jackpot number's text.
                        GameObject pumpkins = Get<GameObject>(scene, "pumpkinGroup");
                        for (int i = 0; i < 15; i++) Child(pumpkins, "Pumpkin" + i, typeof(SpriteRenderer));
                        Child(Get<JackpotNumberTexts>(scene, "jackpotNumberTextManager").gameObject, "Text", typeof(MeshRenderer));
                    }
                }
            }
        }

        static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            GameObject go = new GameObject(name, components);
            go.transform.SetParent(parent.transform);
            return go;
        }
    }

    /// <summary>A spin reply on a window where no line pays, with no level-up; `detail` adds to its detail.</summary>
    string NoWin(string detail = "")
    {
        return "{\"level\":{\"level\":" + AccountManager.Instance.level + ",\"levelup\":0},\"detail\":{\"window\":" +
            "[[11,12,13],[14,15,11],[12,13,14],[15,11,12],[13,14,15]]" + detail + "}}";
    }

    /// <summary>Spins through the machine's own button handler and waits for the spin's end.</summary>
    void SpinOnce(GameScene scene)
    {
        long spins = Server.UserByToken(AccountManager.Instance.token).spins;
        scene.OnSpinButton();
        StepUntil(() => !scene.IsPlaying && Server.UserByToken(AccountManager.Instance.token).spins > spins);
        Steps(60);
    }

    [Theory]
    [MemberData(nameof(AllMachines))]
    public void EachMachineLoadsAndSpins(string type)
    {
        GameScene scene = EnterMachine(type);
        Server.QueueSpinReply(NoWin());
        SpinOnce(scene);

        Assert.Empty(Errors());
        Assert.Equal(Server.UserByToken(AccountManager.Instance.token).coins, AccountManager.Instance.credit);
    }

    [Fact]
    public void NeverlandTransformsTheServersCellsAtTheEndOfTheSpin()
    {
        GameScene scene = EnterMachine("Neverland");
        Server.QueueSpinReply(NoWin(",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\"," +
            "\"transform\":[{\"transformSymbol\":[{\"x\":2,\"y\":1,\"symbol\":0},{\"x\":4,\"y\":0,\"symbol\":0}]}]}]}"));
        SpinOnce(scene);

        ClassicLine[] reels = Get<ClassicLine[]>(scene, "reelLines");
        Assert.Equal(0, reels[2].GetVisibleTile(1).GetComponent<NewSymbol>().type);
        Assert.Equal(0, reels[4].GetVisibleTile(0).GetComponent<NewSymbol>().type);
        Assert.Equal(14, reels[2].GetVisibleTile(2).GetComponent<NewSymbol>().type);
        Assert.Empty(Errors());
    }

    [Fact]
    public void TripleGoldKeepsTransformedCellsOnlyForTheSpinThatTransformed()
    {
        GameScene scene = EnterMachine("TripleGoldScene");
        Server.QueueSpinReply(NoWin(",\"transformSymbol\":{\"transform\":[{\"type\":\"wild\",\"turn\":\"now\"," +
            "\"transform\":[{\"transformSymbol\":[{\"x\":1,\"y\":2,\"symbol\":0}]}]}]}"));
        SpinOnce(scene);

        NewSymbol[][] kept = Get<NewSymbol[][]>(scene, "transformedSymbols");
        Assert.Same(Get<ClassicLine[]>(scene, "reelLines")[1].GetVisibleTile(2).GetComponent<NewSymbol>(), kept[1][2]);
        Assert.Equal(1, kept.Sum(r => r.Count(x => x != null)));

        Server.QueueSpinReply(NoWin());
        SpinOnce(scene);
        Assert.Null(kept[1][2]);
        Assert.Empty(Errors());
    }

    public static TheoryData<string> AllMachines()
    {
        var d = new TheoryData<string>();
        foreach (string m in Player.Machines) d.Add(m);
        return d;
    }
}
