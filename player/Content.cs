// The start's share of what Unity's scenes and prefabs hold (they are not in the source): helpers that
// build stand-in prefabs and scene parts in their plainest working form, carrying the project's own
// components, the children its scripts find and the values they read. No art, positions or styling.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Player
{
    // Each area's scene content and prefabs, in its own file.
    static partial void SessionPrefabs();
    static partial void LobbyPrefabs();
    static partial void LobbyContent(GameObject[] roots);
    static partial void MachinePrefabs();
    static partial void MachineContent(string scene, GameObject[] roots);
    static partial void ShopPrefabs();
    static partial void ShopLobbyContent(GameObject[] roots);
    static partial void MetaPrefabs();
    static partial void MetaLobbyContent(GameObject[] roots);

    /// <summary>
    /// Registers a stand-in prefab for a Resources path: an object carrying the given component,
    /// its serialized fields filled as a scene's would be.
    /// </summary>
    public static GameObject Prefab(string path, Type component) => Engine.RegisterPrefab(path, component);

    /// <summary>Finds or makes the child at an "A/B" path, with the given components.</summary>
    public static GameObject Child(GameObject parent, string path, params Type[] components)
    {
        Transform t = parent.transform;
        foreach (string name in path.Split('/'))
        {
            Transform c = t.FindChild(name);
            if (c == null) { c = new GameObject(name).transform; c.SetParent(t, false); }
            t = c;
        }
        foreach (Type type in components) if (t.gameObject.GetComponent(type) == null) t.gameObject.AddComponent(type);
        return t.gameObject;
    }

    /// <summary>
    /// Gives each unset serialized object field a blank child and each unset array or list none, as a
    /// scene's placeholder would be.
    /// </summary>
    public static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                else if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
                else if (typeof(Transform).IsAssignableFrom(f.FieldType)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(MonoBehaviour))
                {
                    Component made = Child(c.gameObject, f.Name, f.FieldType).GetComponent(f.FieldType);
                    if (made is MonoBehaviour) Fill(made);
                    f.SetValue(c, made);
                }
            }
    }

    static FieldInfo Field(object target, string field)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null) return info;
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>Sets a serialized field as the scene or prefab would have.</summary>
    public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    public static T Get<T>(object target, string field) => (T)Field(target, field).GetValue(target);

    /// <summary>The root carrying T among a scene's roots.</summary>
    static T Root<T>(GameObject[] roots) where T : Component => roots.Select(r => r.GetComponent<T>()).FirstOrDefault(c => c != null);

    /// <summary>A button with its caption, as dialogs and panels have.</summary>
    static GameObject CaptionedButton(GameObject button)
    {
        if (button.GetComponent<Button>() == null) button.AddComponent<Button>();
        Child(button, "Text", typeof(Text));
        return button;
    }

    /// <summary>A dialog popup carrying the project's NoticePopup: its buttons with captions, each closing it.</summary>
    static void Dialog(string name)
    {
        NoticePopup popup = Prefab("Common/" + name, typeof(NoticePopup)).GetComponent<NoticePopup>();
        CaptionedButton(Get<GameObject>(popup, "okButton")).GetComponent<Button>().onClick.AddPersistentListener(popup, nameof(NoticePopup.OkButtonClicked));
        CaptionedButton(Get<GameObject>(popup, "closeButton")).GetComponent<Button>().onClick.AddPersistentListener(popup, nameof(NoticePopup.ClosePopup));
    }

    /// <summary>
    /// What PopupManager reads in every scene that holds it: a canvas, and a cover that is an Image.
    /// </summary>
    static void PopupContent(GameObject[] roots)
    {
        PopupManager popups = Root<PopupManager>(roots);
        if (popups == null) return;
        popups.gameObject.AddComponent<Canvas>();
        Get<GameObject>(popups, "PopBackCover").AddComponent<Image>();
    }

    /// <summary>A scene's loading bars have their messages.</summary>
    static void LoadingBars(GameObject[] roots, params string[] messages)
    {
        foreach (GameObject root in roots)
            foreach (LoadingProgress progress in root.GetComponentsInChildren<LoadingProgress>(true))
                Set(progress, "messages", messages);
    }
}
