/*
 * Downloads textures over HTTP, caches them by key and hands them out as sprites, either at once
 * from the cache or later when a download ends. Three delivery paths share the cache and its
 * recency list: callback lists keyed by full URL, images waiting on a bare name fetched under the
 * base url field, and images waiting on a full URL. WaitForTextureSprite tracks both image paths
 * in both directions. Each download adds its texture if absent, then serves every waiter for its
 * key. Keys are not normalised, so a bare name and a full URL for one file become separate
 * entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using SingletonPattern;

/// <summary>
/// Two-way map between a download key and the images waiting on it. Dictionary.Add throws if an
/// image is already waiting, so callers check isWaiting(image) before Add. Removing one image
/// leaves its key present, even with an empty list, until Remove(key) runs.
/// </summary>
public class WaitForTextureSprite
{
	private Dictionary<string, List<Image>> bySource = new Dictionary<string, List<Image>>();
	private Dictionary<Image, string> byTarget = new Dictionary<Image, string>();

	public bool isWaiting(string _url) { return bySource.ContainsKey(_url); }
	public bool isWaiting(Image _image) { return byTarget.ContainsKey(_image); }

	public List<Image> GetImage(string _url) { return bySource[_url]; }
	public string GetUrl(Image _image) { return byTarget[_image]; }

	public void Add(string _url, Image _image)
	{
		if(!bySource.ContainsKey(_url))
		{ 
			bySource.Add(_url, new List<Image>{ _image });
		}
		else
		{
			bySource[_url].Add(_image);
		}
		byTarget.Add(_image, _url);
	}

	/// <summary>
	/// Throws for an unknown key, so callers test isWaiting first.
	/// </summary>
	public void Remove(string _url)
	{
		foreach(var image in bySource[_url])
		{
			byTarget.Remove(image);
		}
		bySource.Remove(_url);
	}

	public void Remove(Image _image)
	{
		bySource[byTarget[_image]].Remove(_image);
		byTarget.Remove(_image);
	}

	public void Clear()
	{
		bySource.Clear();
		byTarget.Clear();
	}
}


public class DownLoadTexture : Singleton<DownLoadTexture>
{
    public string url = "http://192.168.100.20/texture/";
    /// <summary>
    /// Key to downloaded texture; usingTexturePriority holds the same keys ordered from least to
    /// most recently used.
    /// </summary>
    Dictionary<string, Texture2D> UsingTextureList = new Dictionary<string, Texture2D>();
    private List<string> usingTexturePriority = new List<string>();

    private WaitForTextureSprite waitForTextureSprite = new WaitForTextureSprite();
    /// <summary>
    /// Callbacks waiting per full URL; a served list is emptied, not removed, so later requests add
    /// to it.
    /// </summary>
    Dictionary<string, List<Action<Texture2D>>> WaitForTextureSpriteFunc = new Dictionary<string, List<Action<Texture2D>>>();
    public void DownLoadTextureList(List<string> _textureNameList)
    {
        StartCoroutine(DownListTexture(_textureNameList));
    }// public void DownLoadTextureList(List<string> _textureNameList)

    /// <summary>
    /// Fetches each name under the base url one after another, waiting for each to finish; entries
    /// are cached under the bare name, and failed or empty downloads are skipped without retry.
    /// </summary>
    private IEnumerator DownListTexture(List<string> _textureNameList)
    {
        for (int _texture = 0; _texture < _textureNameList.Count; _texture++)
        {
            string _url = url + _textureNameList[_texture];
            WWW www = new WWW(_url);
            yield return www;
            if (www.error == null && www.size > 0)
            {

                Texture2D _tex = www.texture;
                if (_tex != null && !UsingTextureList.ContainsKey(_textureNameList[_texture]))
                {
                    AddUsingTexture(_textureNameList[_texture], _tex);
                }

            }// if (www.error == null && www.size > 0)

            www.Dispose();

		}// for (int _texture = 0; _texture < _textureNameList.Count; _texture++)
	}// private IEnumerator DownListTexture(List<string> _textureNameList)

	// 에셋 번들에 aource와이름이 같은 텍스쳐가 있는가 확인 하여 그것을 적용.
	public void GetEmblemSpriteFuncFromAssetBundle(string _name, Image _image)
	{
		// An emblem found in the "emblems" bundle wins; only a miss falls back to downloading by
		// bare name.
		Sprite sp = UserResourceLoad.AssetSpriteLoad(ASSETBUNDLE_PATH_TYPE.DEFAULT, "emblems", _name);

		if(sp == null)
		{
			// A cached texture comes back at once; otherwise the download fills the image later.
			_image.sprite = GetSprite(_name, _image) ?? _image.sprite;
		}
		else
		{
			_image.sprite = sp;
		}
	}

	// 에셋 번들에 aource와이름이 같은 텍스쳐가 있는가 확인 하여 그것을 적용.
	public void GetPortraitSpriteFuncFromAssetBundle(string _name, Image _image)
	{
		Sprite sp = UserResourceLoad.AssetSpriteLoad(ASSETBUNDLE_PATH_TYPE.DEFAULT, "portraits", _name);

		if(sp == null)
		{
			SetSpriteByUrl(_name, _image);
		}
		else
		{
			_image.sprite = sp;
		}
	}


    /// <summary>
    /// A cached key yields a new sprite at one pixel per unit; otherwise the callback is queued and
    /// null is returned. Every uncached call starts its own download: the first successful one runs
    /// and empties the callback list, and later ones find the key cached and the list empty.
    /// </summary>
    public Sprite GetSpriteFuncWithUrl(string _name, Action<Texture2D> _callback)
    {
        if (UsingTextureList.ContainsKey(_name))
        {
            Texture2D tex = GetUsingTexture(_name);
            Sprite sp = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1.0f);

            return sp;
        }
        else
        {
            if (WaitForTextureSpriteFunc.ContainsKey(_name))
            {

                WaitForTextureSpriteFunc[_name].Add(_callback);

            }
            else
            {
                List<Action<Texture2D>> _action = new List<Action<Texture2D>>();
                _action.Add(_callback);
                WaitForTextureSpriteFunc.Add(_name, _action);
            }

            StartCoroutine(DownSingleTextureFunc(_name));

            return null;
        }
    }// public Sprite GetSpriteFuncWithUrl(string _name, Action<Texture2D> _callback)


    public Sprite GetSpriteFunc(string _name, Action<Texture2D> _callback)
    {
        // Keys here are base url plus name, so a texture cached by GetSprite under "a.png" is not
        // found as "<base>a.png".
        _name = url + _name;
        if (UsingTextureList.ContainsKey(_name))
        {
            Texture2D tex = GetUsingTexture(_name);
            Sprite sp = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1.0f);

            return sp;
        }
        else
        {
            if (WaitForTextureSpriteFunc.ContainsKey(_name))
            {

                WaitForTextureSpriteFunc[_name].Add(_callback);

            }
            else
            {
                List<Action<Texture2D>> _action = new List<Action<Texture2D>>();
                _action.Add(_callback);
                WaitForTextureSpriteFunc.Add(_name, _action);
            }

            StartCoroutine(DownSingleTextureFunc(_name));

            return null;
        }
    }// public Sprite GetSpriteFunc(string _name, Action<Texture2D> _callback)


    /// <summary>
    /// Removes one matching delegate; that callback is not run when the download later finishes.
    /// </summary>
    public void CancelSpriteFunc(string _name, Action<Texture2D> _callback)
    {
        if (WaitForTextureSpriteFunc.ContainsKey(_name))
        {
            List<Action<Texture2D>> _action = WaitForTextureSpriteFunc[_name];
            _action.Remove(_callback);
        }
    }


    /// <summary>
    /// The key is used as the whole URL. On failure the queued callbacks stay and run only after a
    /// later successful download of the same key.
    /// </summary>
    private IEnumerator DownSingleTextureFunc(string _textureName)
    {
        string _url = _textureName;
        WWW www = new WWW(_url);
        yield return www;
        if (www.error == null && www.size > 0)
        {

            Texture2D _tex = www.texture;
            if (_tex != null)
            {
                if (!UsingTextureList.ContainsKey(_textureName))
                {
                    AddUsingTexture(_textureName, _tex);
                }
                EndCoroutineCallBackFunc(_textureName, _tex);
            }

        }// if (www.error == null && www.size > 0)

        www.Dispose();
    }//private IEnumerator DownSingleTextureFunc(string _textureName)


    private void EndCoroutineCallBackFunc(string _texturename, Texture2D _tex)
    {
        if (WaitForTextureSpriteFunc.ContainsKey(_texturename))
        {
            List<Action<Texture2D>> _action = WaitForTextureSpriteFunc[_texturename];
            for (int l = 0; l < _action.Count; l++)
            {
                _action[l](_tex);
            }
            WaitForTextureSpriteFunc[_texturename].Clear();
        }
    }


    /// <summary>
    /// Returns a sprite at one pixel per unit when cached; otherwise returns null, and
    /// EndCoroutineCallBack later fills the image at 100 pixels per unit and resizes it to the
    /// texture.
    /// </summary>
    public Sprite GetSprite(string _name, Image _im)
    {
        // An image still waiting on another name leaves that download, as in SetSpriteByUrl.
        if (waitForTextureSprite.isWaiting(_im) && waitForTextureSprite.GetUrl(_im) != _name)
        {
            waitForTextureSprite.Remove(_im);
        }

        if (UsingTextureList.ContainsKey(_name))
        {
            Texture2D tex = GetUsingTexture(_name);
            Sprite sp = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1.0f);
            return sp;
        }
        else
        {
            // Only the first image asking for a name starts a download; later images for the same
            // name join it.
            if (!waitForTextureSprite.isWaiting(_name))
            {
                waitForTextureSprite.Add(_name, _im);
                StartCoroutine(DownSingleTexture(_name));
            }
            else if (!waitForTextureSprite.isWaiting(_im))
            {
                waitForTextureSprite.Add(_name, _im);
            }
        }

        return null;
    }


    /// <summary>
    /// Fetches base url plus the bare name but caches under the bare name.
    /// </summary>
    private IEnumerator DownSingleTexture(string _textureName)
    {
        string _url = url + _textureName;
        WWW www = new WWW(_url);
        yield return www;
        if (www.error == null && www.size > 0)
        {

            Texture2D _tex = www.texture;
            if (_tex != null)
            {
                if (!UsingTextureList.ContainsKey(_textureName))
                {
                    AddUsingTexture(_textureName, _tex);
                }
                EndCoroutineCallBack(_textureName);
            }

        }// if (www.error == null && www.size > 0)

        // A failed download lets go of its images, so a later request tries again.
        if (waitForTextureSprite.isWaiting(_textureName))
        {
            waitForTextureSprite.Remove(_textureName);
        }

        www.Dispose();
    }//private IEnumerator DownSingleTexture(string _textureName)

    /// <summary>
    /// Full-URL path: a cached texture is applied at once without resizing; otherwise the image
    /// joins or starts a download, after first leaving any other URL's list.
    /// </summary>
    public void SetSpriteByUrl(string _url, Image _im)
    {
        if (waitForTextureSprite.isWaiting(_im))
        {
            string imgurl = waitForTextureSprite.GetUrl(_im);
            if (imgurl != _url)
            {
                StopCoroutine(DownSingleTextureByUrl(imgurl));
                waitForTextureSprite.Remove(_im);
            }
        }

        if (UsingTextureList.ContainsKey(_url))
        {
            Texture2D tex = GetUsingTexture(_url);
            SetSprite(tex, _im);
        }
        else
        {
            // The first image for a URL starts the download; later images only join its list, and
            // an image already listed is not added twice.
            if (!waitForTextureSprite.isWaiting(_url))
            {
                waitForTextureSprite.Add(_url, _im);
                StartCoroutine(DownSingleTextureByUrl(_url));
            }
            else
            {
                if (!waitForTextureSprite.isWaiting(_im))
                {
                    waitForTextureSprite.Add(_url, _im);
                }
            }
        }
    }
    private IEnumerator DownSingleTextureByUrl(string _url)
    {
        WWW www = new WWW(_url);
        yield return www;
        if (www.error == null && www.size > 0)
        {

            Texture2D _tex = www.texture;
            if (_tex != null)
            {
                if (!UsingTextureList.ContainsKey(_url))
                {
                    AddUsingTexture(_url, _tex);
                }
                EndCoroutineCallBackByUrl(_url, _tex);
            }

        }// if (www.error == null && www.size > 0)

        // The key is still present here only after a failed download, since a served one was
        // already removed; removing it lets a later call retry.
        if (waitForTextureSprite.isWaiting(_url))
        {
            waitForTextureSprite.Remove(_url);
        }

        www.Dispose();
    }//private IEnumerator DownSingleTextureByUrl(string _url)


    private void EndCoroutineCallBack(string _texturename)
    {
        if (waitForTextureSprite.isWaiting(_texturename))
        {
            // The null test also skips images destroyed while waiting, since Unity's equality
            // treats them as null.
            foreach(var image in waitForTextureSprite.GetImage(_texturename))
            {
                if(image != null)
                {
                    // This overload re-reads the texture from the cache, marking it most recently
                    // used, and resizes the image's RectTransform to the texture's pixel size.
                    SetSprite(_texturename, image);
                }
            }
            waitForTextureSprite.Remove(_texturename);
        }
    }

    private void EndCoroutineCallBackByUrl(string _url, Texture2D _tex)
    {
        if (waitForTextureSprite.isWaiting(_url))
        {
            foreach(var image in waitForTextureSprite.GetImage(_url))
            {
                if(image != null)
                {
                    SetSprite(_tex, image);
                }
            }
            waitForTextureSprite.Remove(_url);
        }
    }

	private void SetSprite(string _name, Image _sp)
    {
        if (UsingTextureList.ContainsKey(_name))
        {
            Texture2D tex = GetUsingTexture(_name);
            _sp.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f);
            _sp.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(tex.width, tex.height);

        }
    }

    private void SetSprite(Texture2D _tex, Image _sp)
    {
        _sp.sprite = Sprite.Create(_tex, new Rect(0.0f, 0.0f, _tex.width, _tex.height), new Vector2(0.5f, 0.5f), 100.0f);
    }

    /// <summary>
    /// Keys are copied because the dictionary cannot be indexed by position. Destroys every cached
    /// texture and drops waiting images; callback lists and running downloads are untouched, so a
    /// download finishing afterwards caches its texture again.
    /// </summary>
    public void TexturesRemove()
    {
        List<string> keys = new List<string>(UsingTextureList.Keys);

		for (int _texture = 0; _texture < UsingTextureList.Count; _texture++)
        {
            Destroy(UsingTextureList[keys[_texture]]);
        }

		UsingTextureList.Clear();
        usingTexturePriority.Clear();

        waitForTextureSprite.Clear();
	}


    /// <summary>
    /// Moving the key to the end keeps the least recently used keys at the front; throws if the key
    /// isn't cached.
    /// </summary>
    Texture2D GetUsingTexture(string name)
    {
        usingTexturePriority.Remove(name);
        usingTexturePriority.Add(name);
        return UsingTextureList[name];
    }
    void AddUsingTexture(string name, Texture2D tex)
    {
        UsingTextureList.Add(name, tex);
        usingTexturePriority.Add(name);

        // Past 200 entries, scans from least recently used and evicts up to 100 whose key contains
        // the fixed host string; other keys are never evicted. With 201 entries of which 150
        // match, the 100 oldest matches go and 101 remain; with none matching, nothing is removed.
        if (UsingTextureList.Count > 200)
        {
            string removedUrl = "https://scontent.xx.fbcdn.net";
            int cnt = 0;
            for (int i=0; i<usingTexturePriority.Count; i++)
            {
                string key = usingTexturePriority[i];
                if (key.Contains(removedUrl))
                {
                    usingTexturePriority.RemoveAt(i);
                    // Steps back so the entry shifted into slot i is not skipped.
                    i--;
                    UsingTextureList.Remove(key);
                    if (++cnt >= 100) break;
                }
            }
        }
    }

}
