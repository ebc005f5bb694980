/*
 * Drives a loading screen from a 0–100 percent. A radial or filled bar, a message that steps
 * through a list, and a moving effect marker all follow UpdateProgress, after Start resets the bar
 * and shows the first message.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingProgress : MonoBehaviour {

	[SerializeField]
	private Image bar; 
	[SerializeField]
	private Text text;
	[SerializeField]
	private string[] messages; 

	/// <summary>
	/// Index of the message on screen, so the text is only rewritten when the index changes.
	/// </summary>
	private int messageIndex;

    public Transform loadingbarEffet;
    private float maxPos = 6.3f;

    void Start()
    {
        if (bar != null)
        {
            bar.fillAmount = 0;
        }

        if (text != null)
        {
            messageIndex = 0;
            text.text = messages[messageIndex];
        }
    }

    public void UpdateProgress(float percent)
    {
        if (bar != null)
        {
            bar.fillAmount = percent / 100f;
        }

        if (text != null)
        {
            // The 0–100 range is split evenly across the messages. With 4 messages, 60 gives
            // floor(2.4) = 2, and 100 gives 4, which the clamp below turns into 3.
            int newMessageIndex
                = Mathf.FloorToInt(percent * messages.Length / 100f);

            if (newMessageIndex >= messages.Length)
            {
                newMessageIndex = messages.Length - 1;
            }

            if (newMessageIndex != messageIndex)
            {
                messageIndex = newMessageIndex;
                text.text = messages[messageIndex];
            }
        }

        if (loadingbarEffet != null)
        {
            // The marker's x follows the fill: a fill of 0.6 puts it at 3.84 local units.
            float progressBarPos = bar.fillAmount * 6.4f;
            loadingbarEffet.localPosition = new Vector2(progressBarPos, loadingbarEffet.localPosition.y);
        }
    }
}
