/*
 * Shows a success or fail child for a jackpot result, and on success a start text with the jackpot
 * sound after a delay. Awake finds the Success, Fail and StartText children by name and hides
 * them. Setting isSuccess first runs Stop, which hides all three and shows emptyContainer, then
 * turns on the chosen container and hides emptyContainer again.
 */
using System.Collections;
using UnityEngine;

public class JackpotEffect : MonoBehaviour
{
    private GameObject successContainer;
    private GameObject failContainer;
    private GameObject textContainer;

    /// <summary>
    /// Serialized and used without a null check, so it must be assigned.
    /// </summary>
    [SerializeField]
    private GameObject emptyContainer;

    private bool _success = false;

    public bool isSuccess
    {
        get { return _success; }
        set
        {
            this.Stop();

            _success = value;
            if (_success)
            {
                if (successContainer)
                    successContainer.SetActive(true);

                // StartText appears only after startTextDelay seconds; the fail path shows no
                // text.
                StartCoroutine(this.ShowStartText());
            }
            else
            {
                if (failContainer)
                    failContainer.SetActive(true);
            }
            emptyContainer.SetActive(false);
        }
    }

    public float startTextDelay = 1f;

    void Awake()
    {
        Transform child = null;

        // A missing child leaves its field null, and every later use checks for that.
        child = gameObject.transform.FindChild("Success");
        if (child)
        {
            successContainer = child.gameObject;
            successContainer.SetActive(false);
        }

        child = gameObject.transform.FindChild("Fail");
        if (child)
        {
            failContainer = child.gameObject;
            failContainer.SetActive(false);
        }

        child = gameObject.transform.FindChild("StartText");
        if (child)
        {
            textContainer = child.gameObject;
            textContainer.SetActive(false);
        }
    }

    public void Stop()
    {
        if (successContainer)
            successContainer.SetActive(false);

        if (failContainer)
            failContainer.SetActive(false);

        if (textContainer)
            textContainer.SetActive(false);

        emptyContainer.SetActive(true);
    }

    IEnumerator ShowStartText()
    {
        yield return new WaitForSeconds(startTextDelay);

        if (textContainer)
        {
            SoundHelper.PlayEffect(SoundHelper.FX_ID.JACKPOT_FX);
            textContainer.SetActive(true);
        }
    }
}
