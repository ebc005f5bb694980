/*
 * Fills a user panel from a UserInfo with the user's name, level text, profile picture and emblem,
 * touching each part only when its UI reference is assigned. SetUserInfo stores the info and
 * updates every part; with null info it shows the default profile sprite and emblem id 0. The
 * picture comes from a portrait table entry first, then a stored URL, then a Facebook picture URL,
 * else the default sprite.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UserPanel : MonoBehaviour {
	[SerializeField]
	protected Text nameText = null;

	[SerializeField]
	protected Text LvText = null;

	[SerializeField]
	protected Image profileImage = null;

	[SerializeField]
	protected Image emblemImage = null;

	[SerializeField]
	protected Sprite deafultProfile = null;

	protected UserInfo pu = null;

	public UserInfo UserInfo { get { return pu; } }

	public void SetUserInfo(UserInfo info)
	{
		// Kept for the Refresh methods and for the Facebook callback, which writes the fetched
		// name back into it.
		pu = info;

		if(nameText != null)
			nameText.text = null;

		if (info != null)
		{
			if(nameText != null)
				SetUserName(nameText);

			if(profileImage != null)
				SetUserPicture(profileImage);

            if (emblemImage != null)
                SetUserEmblem(emblemImage, pu.emblem);

			if(LvText != null)
				SetUserLv(LvText);

	    }
		else
		{
			if (profileImage != null)
            {
				profileImage.sprite = deafultProfile;
			}

			// An emblem appears only if the emblem table has an entry for id 0.
			SetUserEmblem(emblemImage, 0);
	    }
    }

	void SetUserName(Text text)
	{
		if(string.IsNullOrEmpty(pu.name))
		{
			nameText.text = null;

			if( pu.type != null && pu.type.Equals("facebook"))
			{
				// The name arrives asynchronously; the callback caches it in pu, so later calls
				// take the else branch.
				FacebookManager.Instance.GetProfileName(pu.userId, (_name) => 
                {
					pu.name = _name;
					if(text != null)
						text.text = pu.name;
                });
			}
		}
		else
		{
			text.text = pu.name;
		}
	}

	protected virtual void SetUserLv(Text text)
	{
		// Level 0 still sets "Lv.0" but hides the text.
		text.gameObject.SetActive(pu.level > 0);
		text.text = "Lv." + pu.level;
	}

	void SetUserPicture(Image image)
    {
		StopAllCoroutines();
		Table.Emblem.Data data;
		if (TableManager.Instance.PortraitDic.TryGetValue(pu.portrait, out data))
		{
			DownLoadTexture.Instance.GetPortraitSpriteFuncFromAssetBundle(data.imagePath, image);
		}
		else
		{
			if (string.IsNullOrEmpty(pu.picture))
			{
				if (pu.type != null && pu.type.Equals("facebook"))
				{
					// Caching the URL lets later refreshes take the stored-URL branch.
					pu.picture = FacebookManager.Instance.GetProfilePictureUrl(pu.userId);
					
					DownLoadTexture.Instance.SetSpriteByUrl(pu.picture, image);
				}
				else
				{
					image.sprite = deafultProfile;
				}
			}
			else
			{
				DownLoadTexture.Instance.SetSpriteByUrl(pu.picture, image);
			}
		}
	}

	void SetUserEmblem(Image image, int id)
	{
		Table.Emblem.Data data;
		// An id with no table entry leaves the current sprite in place.
		if (TableManager.Instance.EmblemDic.TryGetValue(id, out data))
		{
			DownLoadTexture.Instance.GetEmblemSpriteFuncFromAssetBundle(data.imagePath, image);
		}
	}
	
	IEnumerator LoadTexture(Image dest, string source)
    {

        if (string.IsNullOrEmpty(source))
            yield break;

        WWW www = new WWW(source);
        yield return www;

        // Only a successful, non-empty download replaces the sprite, centred by its pivot.
        if (www.error == null && www.size > 0)
        {
            Texture2D texture = www.texture;
            dest.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
	}

	public void RefreshUserEmblem()
	{
		SetUserEmblem(emblemImage, pu != null ? pu.emblem : 0);
	}

	public void RefreshUserPicture()
	{
		if(profileImage != null)
		{
			SetUserPicture(profileImage);
		}
	}
}
