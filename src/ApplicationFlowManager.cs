/*
 * Tracks navigation as a stack of scene, popup and canvas-object entries and replays queued
 * transitions. Show calls push entries. Backtrace pops the top entry and undoes it: it returns to
 * the previous scene, hides or messages a canvas child, or shows the quit popup when nothing is
 * left. RegisterTransition queues steps, and ProcessSchedule drains them until a scene change is
 * needed. The rest of the queue waits until OnLevelWasLoaded fires for a scene other than
 * "Loading", so queued objects are applied in the newly loaded scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SingletonPattern;
using UnityEngine.SceneManagement;

public class ApplicationFlowManager : Singleton<ApplicationFlowManager> {
	private const int LoadingSceneLevel = 2;

	/// <summary>
	/// Navigation history with the newest entry on top; SCENE entries mark where one scene's popups
	/// and objects begin.
	/// </summary>
	private Stack<ApplicationFlowElement> callstack = new Stack<ApplicationFlowElement>();
	/// <summary>
	/// Pending transition steps consumed in FIFO order; steps after a scene change stay queued
	/// across the load.
	/// </summary>
	private Queue<ApplicationFlowElement> schedule = new Queue<ApplicationFlowElement>();

	public void ShowPopup(string name) {
		callstack.Push(new ApplicationFlowElement(ApplicationFlowElement.TYPE.POPUP, name, null));
	}

	public void HidePopup(string name) {
		ApplicationFlowElement element = callstack.Pop();
	}

	public void ShowGameObject(string name, string hideFunc) {
		callstack.Push(new ApplicationFlowElement(ApplicationFlowElement.TYPE.GAMEOBJ, name, hideFunc));
	}

	public void HideGameObject(string name) {
		ApplicationFlowElement element = callstack.Pop();
	}

	/// <summary>
	/// Pops popup and object entries down to the nearest SCENE entry, which stays; if there is no
	/// scene entry the stack is emptied.
	/// </summary>
	public void ClearObjectsInScene(){
		while(callstack.Count > 0){
			if(callstack.Peek().type == ApplicationFlowElement.TYPE.SCENE){
				break;
			}else{
				callstack.Pop();
			}
		}
	}
	
	// 트랜젝션 준비. 예약큐에 넣어놓고 현재 씬이 끝날 때 처리한다.
	public void RegisterTransition(List<ApplicationFlowElement> trans) {
		foreach(ApplicationFlowElement elem in trans){
			schedule.Enqueue(elem);
		}
		// Runs at once, so every step up to the first scene that differs from the active one is
		// applied immediately.
		ProcessSchedule();
	}

	/// <summary>
	/// From another scene this loads Lobby, then sends OnTournamentShow to the bottom panel after
	/// Lobby loads; when Lobby is already active the message is sent at once.
	/// </summary>
	public void OpenLiveContest () {
		List<ApplicationFlowElement> list = new List<ApplicationFlowElement>
		{
			new ApplicationFlowElement(ApplicationFlowElement.TYPE.SCENE, "Lobby", null),
			new ApplicationFlowElement(ApplicationFlowElement.TYPE.GAMEOBJ, "Canvas/LobbyBottomPanel", "OnTournamentShow")
		};

		RegisterTransition(list);
	}

	/// <summary>
	/// True only when the top entry is a popup or object, meaning Backtrace would close something
	/// without changing scene.
	/// </summary>
	public bool ExistsRemovableObject() {
		if(callstack.Count == 0) return false;
		if(callstack.Peek().type == ApplicationFlowElement.TYPE.SCENE) return false;

		return true;
	}

	public void Backtrace() {
		// Empty history: the quit popup is shown, and only if it is not already open.
		if(callstack.Count == 0){
			if(PopupManager.Instance.IsExist("Pop_Quit") == false)
			{
				PopupManager.Instance.PopupShow("Pop_Quit", true, null, .6f);
			}
			return;
		}

		ApplicationFlowElement element = callstack.Pop();
		// The scene entry is already popped, so the entry now on top, if any, is the scene to
		// return to; with none left the quit popup is shown instead.
		if(element.type == ApplicationFlowElement.TYPE.SCENE) {
			if(callstack.Count == 0) {
				if(PopupManager.Instance.IsExist("Pop_Quit") == false)
				{
					PopupManager.Instance.PopupShow("Pop_Quit", true, null, .6f);
				}
			}else {
				// Calls SceneLoader directly rather than LoadScene, so the scene already in the
				// history is not pushed a second time.
				Singleton<SceneLoader>.Instance.LoadScene(callstack.Peek().name);
			}
		}else if(element.type == ApplicationFlowElement.TYPE.POPUP) {
		}else if(element.type == ApplicationFlowElement.TYPE.GAMEOBJ) {
			// Undoes a GAMEOBJ entry under "Canvas": a stored function name is sent as a message
			// so the object can hide itself, otherwise the object is deactivated.
			GameObject canvasObj = GameObject.Find("Canvas");
			Transform obj = canvasObj.transform.FindChild(element.name);
			if(obj != null) {
				if(element.function != null) {
					obj.gameObject.SendMessage(element.function);
				}else {
					obj.gameObject.SetActive(false);
				}
			}
		}
	}

	void OnLevelWasLoaded(int level){
		// Skips the intermediate Loading scene so queued steps only run in the destination scene.
		if(SceneManager.GetActiveScene().name.Equals("Loading") == false){
			ProcessSchedule();
		}
	}

	void ProcessSchedule() {
		while(schedule.Count > 0){
			ApplicationFlowElement next = schedule.Dequeue();
			// A scene step that matches the active scene is skipped; otherwise objects are
			// cleared, the scene loads, and break leaves the later steps queued for
			// OnLevelWasLoaded.
			if(next.type == ApplicationFlowElement.TYPE.SCENE) {
				if(SceneManager.GetActiveScene().name.Equals(next.name) == false) {
					ClearObjectsInScene();
					LoadScene(next.name);
					break;
				}
			}else if(next.type == ApplicationFlowElement.TYPE.POPUP){
				PopupManager.Instance.PopupShow(next.name, false, null, .6f);
			}else if(next.type == ApplicationFlowElement.TYPE.GAMEOBJ){
				GameObject canvasObj = GameObject.Find("Canvas");
				Transform obj = canvasObj.transform.FindChild(next.name);
				if(obj != null) {
					if(next.function != null) {
						obj.gameObject.SendMessage(next.function);
					}else {
						obj.gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewinds to a scene already in the history, otherwise pushes it. Example: with Game on top of
	/// Lobby, LoadScene("Lobby") pops Game and pushes nothing. The enumeration runs top to bottom,
	/// and the break is required because the stack was modified while it was being enumerated.
	/// </summary>
	void LoadScene(string name) {
		bool isExisted = false;
		foreach(ApplicationFlowElement elem in callstack){
			if(elem.type == ApplicationFlowElement.TYPE.SCENE){
				if(elem.name.Equals(name)) {
					isExisted = true;
					while(callstack.Peek() != elem){
						callstack.Pop();
					}
					break;
				}
			}
		}

		if(isExisted == false){
			callstack.Push(new ApplicationFlowElement(ApplicationFlowElement.TYPE.SCENE, name, null));
		}

		Singleton<SceneLoader>.Instance.LoadScene(name);
	}

	string GetStackString() {
		// Lists names top to bottom, each followed by a comma, for example "[Game,Lobby,]".
		string ret = "[";
		foreach(ApplicationFlowElement elem in callstack){
			ret += elem.name + ",";
		}
		ret += "]";
		return ret;
	}

	public void ActivateFullScreen(){
		// Full screen is set only when not already active.
		if(Screen.fullScreen == false){
			Screen.fullScreen = true;
		}
	}
}
