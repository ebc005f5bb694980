using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes, directly or through the Loading scene with progress in percent, and enters slot
/// machines: the machine's info is asked of the server first and handed to Game in machineData.
/// </summary>
public class SceneLoader : SingletonPattern.Singleton<SceneLoader>
{
    public int progress { get; private set; }

    /// <summary>
    /// Set once any machine's scene was found missing from the build.
    /// </summary>
    public bool detectedUnavailable { get; private set; }

    /// <summary>
    /// The URL_MACH_INFO reply for the machine being entered; its data is encrypted.
    /// </summary>
    public JsonData machineData { get; private set; }

    public void LoadSceneDirect(string name)
    {
        SceneManager.LoadScene(name);
    }

    public void LoadScene(string name)
    {
        StopAllCoroutines();
        StartCoroutine(LoadThroughLoading(name));
    }

    IEnumerator LoadThroughLoading(string name)
    {
        progress = 0;
        SceneManager.LoadScene("Loading");
        yield return null;

        AsyncOperation operation = SceneManager.LoadSceneAsync(name);
        while (!operation.isDone)
        {
            progress = (int)(operation.progress * 100f);
            yield return null;
        }
        progress = 100;
    }

    public bool IsAvailableScene(string machineId)
    {
        bool available = Application.CanStreamedLevelBeLoaded(machineId);
        if (!available)
            detectedUnavailable = true;
        return available;
    }

    public void SelectSlotMachineWithID(string id)
    {
        SelectSlotMachine(SlotMachineManager.Instance.GetMachineInfo(id));
    }

    public void SelectSlotMachineWithType(string type)
    {
        SelectSlotMachineWithID(SlotMachineManager.Instance.GetMachineId(type));
    }

    public void SelectSlotMachine(MachineShortInfo machine)
    {
        Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
            return;

        AccountManager.Instance.EnterGame(machine.type, machine.version);
        param.Add("type", machine.type);
        param.Add("version", machine.version);

        WWWManager.Instance.RequestPost(WWWManager.URL_MACH_INFO, param, (JsonData data) =>
        {
            machineData = data;
            LoadScene(machine.id);
        });
    }
}
