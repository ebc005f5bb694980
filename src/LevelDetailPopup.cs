/*
 * When the popup starts, fills a preview of the next level: the XP still needed, the next level's
 * max bet, and the rewards on the current level's table entry.
 */
using UnityEngine;
using Table;
using Level = Table.Level;
using UnityEngine.UI;

public class LevelDetailPopup : MonoBehaviour {
	
	[SerializeField] private Text titleText; 

	[SerializeField] private Text xpText;

	[SerializeField] private Text betText;

	[SerializeField] private Transform rewardRoot;

	
	void Start()
	{
		
		int level = SingletonPattern.Singleton<AccountManager>.Instance.level;
		Level.LevelInfo currentLevel = SingletonPattern.Singleton<TableManager>.Instance.levelTable.GetLevelInfo(level);
		Level.LevelInfo nextLevel = SingletonPattern.Singleton<TableManager>.Instance.levelTable.GetLevelInfo(level + 1);
		 
		titleText.text = string.Format("NEXT LEVEL {0}", level + 1);

		// Remaining XP is the current level's cap minus the player's XP; for example, 1000 - 750
		// shows 250.
		xpText.text = string.Format("{0} more XP points until these awards!", currentLevel.maxExp - SingletonPattern.Singleton<AccountManager>.Instance.exp);

		betText.text = string.Format("Max bet per line : {0}", nextLevel.maxBettingCost);

		GameObject prefab = UserResourceLoad.PrefabLoad("Common/","RewardSlotSmall");

		foreach(Reward reward in currentLevel.reward)
		{
			GameObject go = Instantiate(prefab);
			go.transform.SetParent(rewardRoot,false);
			Image image = go.GetComponentInChildren<Image>(); 
			// The icon stays visible only for coin rewards.
			image.gameObject.SetActive( reward.type == "coin");
			Text rewardText = go.GetComponentInChildren<Text>(); 
			rewardText.text = reward.value.ToString();
		}
	}
	
	public void OnOK()
	{
		// Destroys the parent object, so this component must sit directly under the popup's root.
		Destroy(transform.parent.gameObject);
	}
}
