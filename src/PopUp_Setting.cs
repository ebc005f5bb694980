/*
 * Settings popup that holds seven on/off flags in local fields. Each can be changed by an explicit
 * 0/1 setter or by a toggle. On enable it loads the flags from PlayerPrefs, starts the six side
 * buttons and copies six flags into AccountManager. On close it writes those six back to
 * AccountManager and saves all seven to PlayerPrefs, with boolToInt and IntToBool converting
 * between a flag and its stored value. Music and effect sound also act on SoundManager at once;
 * the other flags only take effect through AccountManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopUp_Setting : PopUpCommon
{
	[SerializeField]private GameObject LogInBt;
	[SerializeField]private GameObject LogOutBt;

	[SerializeField]private GameObject SignOutNotForWeb;

	/// <summary>
	/// Indexed by position: 0 music, 1 effects, 2 notifications, 3 auto-spin lock, 4 jackpot
	/// announce, 5 auto-close popups.
	/// </summary>
	[SerializeField]private UiSideButton[]	SideBts;

	// Profile
	[SerializeField]private UserPanel profileContent;
	[SerializeField]private Text	userIdText;

	[SerializeField]private Image NotificationsImage;
	[SerializeField]private GameObject NotificationsBt;

	[SerializeField]private Image AutoLockImage;
	[SerializeField]private GameObject AutoLockBt;

	[SerializeField]private Image JackPotAnnonImage;
	[SerializeField]private GameObject JackPotAnnonBt;

	// Setting button
	private bool isBgOn						= true;
	private bool isEffectSoundOn			= true;
	private bool isSendGiftOn				= true;
	private bool isNotificationOn			= true;
	private bool islockAutoSpinOn			= true;
	private bool isJackPotAnnounceOn		= true;
	private bool isAutoPopClose				= true;

	public void LogOut() {
		PopupManager.Instance.PopupShow("Pop_LogOut", true, null);
	}

	public void ConnectToLogin() {
        SceneManager.LoadScene("Login");
	}

	// Off = 0, On = 1
	public void SoundOnOff(int _id) {
		if(_id == 0) {
			isBgOn = false;
			SoundManager.Instance.OffMusic();
		}else if (_id == 1) {
			isBgOn = true;
			SoundManager.Instance.OnMusic();
		}
	}
	/// <summary>
	/// Toggles the flag and keeps SoundManager in step; the other Switch methods only flip their
	/// field.
	/// </summary>
	public void SoundSwitch() {
		if(isBgOn) {
			isBgOn = false;
			SoundManager.Instance.OffMusic();
		}else {
			isBgOn = true;
			SoundManager.Instance.OnMusic();
		}
	}

	public void EffectSoundOnOff(int _id) {
		if(_id == 0) {
			isEffectSoundOn = false;
			SoundManager.Instance.OffSound();
		}else if (_id == 1) {
			isEffectSoundOn = true;
			SoundManager.Instance.OnSound();
		}
	}
	public void EffectSoundSwitch() {
		if(isEffectSoundOn) {
			isEffectSoundOn = false;
			SoundManager.Instance.OffSound();
		}else {
			isEffectSoundOn = true;
			SoundManager.Instance.OnSound();
		}
	}
	/// <summary>
	/// This flag is saved to PlayerPrefs but is never copied into AccountManager.
	/// </summary>
	public void SendGiftOnOff(int _id) {
		if(_id == 0) {
			isSendGiftOn = false;
		}else if (_id == 1) {
			isSendGiftOn = true;
		}
	}
	public void SendGiftSwitch() {
		if(isSendGiftOn) {
			isSendGiftOn = false;
		}else {
			isSendGiftOn = true;
		}
	}
	public void NotificationOnOff(int _id) {
		if(_id == 0) {
			isNotificationOn = false;
		}else if (_id == 1) {
			isNotificationOn = true;
		}
	}
	public void NotificationSwitch() {
		if(isNotificationOn) {
			isNotificationOn = false;
		}else {
			isNotificationOn = true;
		}

	}
	public void LockAutoSpinOnOff(int _id) {
		if(_id == 0) {
			islockAutoSpinOn = false;
		}else if (_id == 1) {
			islockAutoSpinOn = true;
		}
	}
	public void LockAutoSpinSwitch() {
		if(islockAutoSpinOn) {
			islockAutoSpinOn = false;
		}else {
			islockAutoSpinOn = true;
		}

	}
	public void JackPotAnnounceOnOff(int _id) {
		if(_id == 0) {
			isJackPotAnnounceOn = false;
		}else if (_id == 1) {
			isJackPotAnnounceOn = true;
		}
	}
	public void JackPotAnnounceSwitch() {
		if(isJackPotAnnounceOn) {
			isJackPotAnnounceOn = false;
		}else {
			isJackPotAnnounceOn = true;
		}
	}
	public void PopUpAutoClose(int _id) {
		if(_id == 0) {
			isAutoPopClose = false;
		}else if (_id == 1) {
			isAutoPopClose = true;
		}
	}

	public void PopupAutoCloseSwitch() {
		if(isAutoPopClose) {
			isAutoPopClose = false;
		}else {
			isAutoPopClose = true;
		}
	}

	protected override void ClosePopupCall()
	{
		// The sound and notification settings are mirrored here as well as in OnEnable.
		AccountManager.Instance.IsBgOn						= isBgOn;
		AccountManager.Instance.IsEffectSoundOn				= isEffectSoundOn;
		AccountManager.Instance.IsNotificationOn			= isNotificationOn;
		AccountManager.Instance.IslockAutoSpinOn			= islockAutoSpinOn;
		AccountManager.Instance.IsJackPotAnnounceOn			= isJackPotAnnounceOn;
		AccountManager.Instance.IsAutoClosePopUp			= isAutoPopClose;

		// Stored through boolToInt, so true is saved as 2 and false as 1.
		PlayerPrefs.SetInt("BgSound", boolToInt(isBgOn) );
		PlayerPrefs.SetInt("EffectSound", boolToInt(isEffectSoundOn) );
		PlayerPrefs.SetInt("SendGift", boolToInt(isSendGiftOn) );
		PlayerPrefs.SetInt("Notify", boolToInt(isNotificationOn) );
		PlayerPrefs.SetInt("AutoLockSpin", boolToInt(islockAutoSpinOn) );
		PlayerPrefs.SetInt("JackPotAnnounce", boolToInt(isJackPotAnnounceOn) );
		PlayerPrefs.SetInt("AutoPopUpClose", boolToInt(isAutoPopClose) );
	}

	void OnEnable()
	{
		if(FacebookManager.Instance.IsLoggedIn) {
			LogInBt.SetActive(false);
			LogOutBt.SetActive(true);
		}else {
			LogInBt.SetActive(true);
			LogOutBt.SetActive(false);
		}

		// A key that was never saved reads as 0, and IntToBool turns 0 into true, so these
		// settings default to on.
		isBgOn						= IntToBool(PlayerPrefs.GetInt("BgSound"));
		isEffectSoundOn				= IntToBool(PlayerPrefs.GetInt("EffectSound"));
		isSendGiftOn				= IntToBool(PlayerPrefs.GetInt("SendGift"));
		isNotificationOn			= IntToBool(PlayerPrefs.GetInt("Notify"));
		// A default of 1 makes auto-spin lock read as off until it has been saved.
		islockAutoSpinOn			= IntToBool(PlayerPrefs.GetInt("AutoLockSpin", 1));
		isJackPotAnnounceOn			= IntToBool(PlayerPrefs.GetInt("JackPotAnnounce"));
		isAutoPopClose				= IntToBool(PlayerPrefs.GetInt("AutoPopUpClose"));

		SideBts[0].InitButton( isBgOn );
		SideBts[1].InitButton( isEffectSoundOn );
		SideBts[2].InitButton( isNotificationOn );
		SideBts[3].InitButton( islockAutoSpinOn );
		SideBts[4].InitButton( isJackPotAnnounceOn );
		SideBts[5].InitButton( isAutoPopClose );

		// The notifications control is dimmed to half alpha and its button hidden whatever the
		// stored flag is.
		NotificationsImage.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		NotificationsBt.SetActive(false);

		if(profileContent != null){
			profileContent.SetUserInfo(AccountManager.Instance.userInfo);
		}
		if(userIdText != null){
			userIdText.text = AccountManager.Instance.userId;
		}

		// Copies the loaded flags at once, so AccountManager matches the saved settings while the
		// popup is open.
		AccountManager.Instance.IsBgOn						= isBgOn;
		AccountManager.Instance.IsEffectSoundOn				= isEffectSoundOn;
		AccountManager.Instance.IsNotificationOn			= isNotificationOn;
		AccountManager.Instance.IslockAutoSpinOn			= islockAutoSpinOn;
		AccountManager.Instance.IsJackPotAnnounceOn			= isJackPotAnnounceOn;
		AccountManager.Instance.IsAutoClosePopUp			= isAutoPopClose;
	}

	/// <summary>
	/// Coroutine that downloads an image and puts it on dest as a sprite pivoted at its centre. A
	/// null or empty source, a download error or an empty response leaves dest as it was.
	/// </summary>
	private IEnumerator LoadTexture(Image dest, string source)
	{
		if(string.IsNullOrEmpty(source)) {
			yield break;
		}

		WWW www = new WWW(source);
		yield return www;

		if (www.error == null && www.size > 0)
		{
			Texture2D texture = www.texture;
			
			dest.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			dest.enabled = true;
		}
	}

	/// <summary>
	/// Stores 2 for true and 1 for false, so the 0 that PlayerPrefs returns for a missing key stays
	/// distinct from both.
	/// </summary>
	public static int boolToInt(bool _value) {
		if(_value)
		{
			return 2;
		}else
		{
			return 1;
		}
	}
	
	/// <summary>
	/// Only 1 means false; 0 (unset), 2 and any other value mean true.
	/// </summary>
	public static bool IntToBool(int _value) {
		if(_value == 1)
		{
			return false;
		}else
		{
			return true;
		}
	}
}
