/*
 * Replays a highlight animation every Term seconds and lets callers restart an optional particle
 * object.
 */
using UnityEngine;

public class ButtonHigtlightTimer : MonoBehaviour
{

    [SerializeField]
    private Animator HighlightAnimator;
    [SerializeField]
    private float Term;

    [SerializeField]
    private GameObject HighlightParticle;

    private float Tick; // Management Elapsed Time

    // Use this for initialization
    void Start()
    {
        // Starting at Term makes the first highlight play on the first frame instead of after a
        // full wait.
        Tick = Term;
    }

    // Update is called once per frame
    void Update()
    {
        Tick += Time.deltaTime;
        if (Tick > Term)
        {
            Tick = 0f;

            HighlightAnimator.Play("Start", -1, 0f);
        }
    }

    public void HighLightCall()
    {
        if (HighlightParticle != null)
        {
            HighlightParticle.SetActive(false);
            // Turning it off and on again restarts the particle object.
            HighlightParticle.SetActive(true);
        }
    }
}
