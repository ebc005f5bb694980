/*
 * Shows a mission-complete message and its coin reward, taken from PopParametas: index 0 is the
 * message string and index 1 a List of Reward. Closing the popup grants every reward to the
 * account.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PopUp_StreakMissionComplete : PopUpCommon {
	#region member variables

	#region inspector mapping variables
	[SerializeField] private Text				messageText = null;
	[SerializeField] private Text				coinText = null;
	#endregion
	
	string									_message;
	List<Reward>							_rewards = null;
	
	#endregion

	#region monobehaviour
	void Start() {
		if(PopParametas != null) {
			_message				= (string)PopParametas[0];
			_rewards				= PopParametas[1] as List<Reward>;

			messageText.text		= _message;
			foreach(Reward _reward in _rewards){
				// If several coin rewards are present, the last one's value is what the text
				// shows.
				if(_reward.type == "coin") {
					coinText.text = DisplayTextUtil.InsertComma( _reward.value.ToString() );
				}
			}
		}
	}
	#endregion

	#region popup event functions
	protected override void ClosePopupCall(){
		// Rewards are granted on close, not when the popup opens.
		foreach(Reward _reward in _rewards){
			AccountManager.Instance.AddReward(_reward.type, _reward.value);
		}
	}
	#endregion
}
