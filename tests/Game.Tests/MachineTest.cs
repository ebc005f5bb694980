using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Entering and spinning a machine scene, for the machines' tests.</summary>
public abstract class MachineTest : GameTest
{
    /// <summary>A spin reply on a window where no line pays, with no level-up; `detail` adds to its detail.</summary>
    protected string NoWin(string detail = "")
    {
        return "{\"level\":{\"level\":" + AccountManager.Instance.level + ",\"levelup\":0},\"detail\":{\"window\":" +
            "[[11,12,13],[14,15,11],[12,13,14],[15,11,12],[13,14,15]]" + detail + "}}";
    }

    protected ClassicLine[] Reels(GameScene scene) => Get<ClassicLine[]>(scene, "reelLines");

    /// <summary>Spins through the machine's own button handler and waits for the spin's end.</summary>
    protected void SpinOnce(GameScene scene)
    {
        long spins = Server.UserByToken(AccountManager.Instance.token).spins;
        scene.OnSpinButton();
        StepUntil(() => !scene.IsPlaying && Server.UserByToken(AccountManager.Instance.token).spins > spins);
        Steps(60);
    }
}
