// The start's scene content and prefabs for the start and session, notice and popup jobs (J1-J6,
// J37-J41): Title's loading bar, bundles and effect clips, the popups' canvas and cover, the loading
// overlay, the message dialogs, the quit and logout prompts and the notices.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Player
{
    /// <summary>
    /// Title: the popups' parts, the loading bar's message, the bundles a one-scene build preloads,
    /// and a clip for each of SoundHelper's effects (blank placeholders: the art is not in the source).
    /// </summary>
    static void TitleContent(GameObject[] roots)
    {
        PopupContent(roots);
        LoadingBars(roots, "Loading");
        Set(Root<Title>(roots), "AssetNames", new System.Collections.Generic.List<string> { "common", "emblems" });
        Root<SoundHelper>(roots).soundEffectClip = Enumerable.Range(0, (int)SoundHelper.FX_ID.SOUND_EFFECT_SIZE)
            .Select(i => new AudioClip { name = ((SoundHelper.FX_ID)i).ToString() }).ToArray();
    }

    /// <summary>
    /// The bundle panel: its fields' placeholders are their defaults, the common bundle at the
    /// resource server's address.
    /// </summary>
    static void AssetBundleBtContent(GameObject[] roots)
    {
        TELVINIX.AssetBundleBt panel = Root<TELVINIX.AssetBundleBt>(roots);
        foreach ((string field, string value) in new[] { ("url", "https://game.example/AssetBundle/Common/Ver1/"), ("bundleName", "common"), ("assetName", "Pop_Loading") })
        {
            InputField input = Get<InputField>(panel, field);
            input.placeholder = Child(input.gameObject, "Placeholder", typeof(Text)).GetComponent<Text>();
            ((Text)input.placeholder).text = value;
        }
    }

    /// <summary>A build of the Title scene alone, as a build that preloads its asset bundles is made.</summary>
    public static void RegisterOneSceneBuild()
    {
        UnityEngine.StandIn.Engine.RegisterScene("Title", TitleContent, typeof(Title), typeof(PopupManager), typeof(SoundHelper));
        SessionPrefabs();
    }

    static partial void SessionPrefabs()
    {
        Prefab("Common/Pop_Loading", typeof(PopUp_Loading));
        Dialog("NoticePopup");
        Dialog("Pop_SelectAccount");
        Prompt(typeof(PopUp_Quit), "Pop_Quit", "Do you want to quit the game?", "Quit", "Cancel");
        Prompt(typeof(PopUp_LogOut), "Pop_LogOut", "Do you want to log out?", "LogOut", "Cancel");
        Prompt(typeof(PopUp_ComingSoon), "Pop_ComingSoon", "Coming soon!", "ClosePopup");

        // ServiceNoticePanel reads the copy while it is inactive: its text and close button on the root.
        GameObject serviceNotice = Prefab("ServiceNotice", typeof(Text));
        serviceNotice.AddComponent<Animator>();
        Prefab("JackpotNotice", typeof(JackpotNotice));
    }

    /// <summary>A prompt popup: its message and a captioned button named after each handler it offers.</summary>
    static void Prompt(Type script, string name, string message, params string[] handlers)
    {
        GameObject popup = Prefab("Common/" + name, script);
        Child(popup, "Message", typeof(Text)).GetComponent<Text>().text = message;
        foreach (string handler in handlers)
            Child(CaptionedButton(Child(popup, handler + "Button")), "Text").GetComponent<Text>().text = handler;
    }
}
