using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Entering and spinning a machine scene, for the machines' tests.</summary>
public abstract class MachineTest : GameTest
{
    /// <summary>The machine entered as the game does, with the art and parts its own scene holds.</summary>
    protected GameScene Enter(string type) => EnterMachine(type, scene =>
    {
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
    });

    /// <summary>A spin reply on a window where no line pays, with no level-up; `detail` adds to its detail.</summary>
    protected string NoWin(string detail = "")
    {
        return "{\"level\":{\"level\":" + AccountManager.Instance.level + ",\"levelup\":0},\"detail\":{\"window\":" +
            "[[11,12,13],[14,15,11],[12,13,14],[15,11,12],[13,14,15]]" + detail + "}}";
    }

    /// <summary>Spins through the machine's own button handler and waits for the spin's end.</summary>
    protected void SpinOnce(GameScene scene)
    {
        long spins = Server.UserByToken(AccountManager.Instance.token).spins;
        scene.OnSpinButton();
        StepUntil(() => !scene.IsPlaying && Server.UserByToken(AccountManager.Instance.token).spins > spins);
        Steps(60);
    }
}
