/*
 * Draws a loading bar that follows SceneLoader's progress every frame. The fill image is sized to
 * a share of its starting width, and an effect is moved to the end of the fill.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ProgressBar : MonoBehaviour
{

    public Image image;
    public Text text;
    public Text strText;
	public Transform effectSpine;
    private Vector2 _gaugeSize = Vector2.zero;
    private int _percent = 0;

    public int percent
    {
        set
        {
			_percent = value;

			if (image != null) {
				// A 400-wide gauge at 25 gives w = 100. The effect shows only once the fill is
				// wider than 5 units.
				float w = _gaugeSize.x * ((float)value / 100f);

				image.rectTransform.sizeDelta = new Vector2 (w, _gaugeSize.y);

				if (effectSpine != null) {
					effectSpine.localPosition = new Vector3 (w, effectSpine.localPosition.y, -1f);
					effectSpine.gameObject.SetActive (w > 5f);
				}
			}

			if (text != null)
				text.text = percent + "%";
        }
        get
        {
            return _percent;
        }
    }

    void Start()
    {
        _gaugeSize = image.rectTransform.sizeDelta;

        percent = 0;
    }

    void Update()
    {
        percent = SingletonPattern.Singleton<SceneLoader>.Instance.progress;
    }

    public void SetLoadText(string text)
    {
        strText.text = text.ToUpper();
    }
}
