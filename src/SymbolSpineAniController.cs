/*
 * Plays one non-looping Spine animation for a symbol by state name and disables the
 * SkeletonAnimation when it completes, leaving the last pose on screen. Play maps the generic
 * names Stop, Idle, Hit and Active to the inspector overrides when those are set. It falls back to
 * the stop animation when the skeleton has no animation of the chosen name.
 */
using UnityEngine;
using Spine.Unity;

public class SymbolSpineAniController : MonoBehaviour
{

    [SerializeField]
    private string customStopName;
    [SerializeField]
    private string customIdleName;
    [SerializeField]
    private string customHitName;
    [SerializeField]
    private string customActiveName;

    [HideInInspector]
    public SkeletonAnimation spineAnimation;

    void Awake()
    {
        spineAnimation = this.GetComponentInChildren<SkeletonAnimation>();
    }

    public void Play(string _stateName)
    {
        var stateName = _stateName;

        // Names other than these four pass through unchanged.
        switch (stateName)
        {
            case "Stop":
                {
                    if (!string.IsNullOrEmpty(customStopName))
                    {
                        stateName = customStopName;
                    }
                }
                break;

            case "Idle":
                {
                    if (!string.IsNullOrEmpty(customIdleName))
                    {
                        stateName = customIdleName;
                    }
                }
                break;
            case "Hit":
                {
                    if (!string.IsNullOrEmpty(customHitName))
                    {
                        stateName = customHitName;
                    }
                }
                break;
            case "Active":
                {
                    if (!string.IsNullOrEmpty(customActiveName))
                    {
                        stateName = customActiveName;
                    }
                }
                break;
        }


        if (spineAnimation != null)
        {
            // A missing animation falls back to customStopName, or to Stop when no override is
            // set.
            if (spineAnimation.state.Data.SkeletonData.FindAnimation(stateName) == null)
            {
                if (!string.IsNullOrEmpty(customStopName))
                {
                    stateName = customStopName;
                }
                else
                {
                    stateName = "Stop";
                }

            }

            // Re-enable first, since an earlier Complete handler may have turned the component
            // off.
            this.spineAnimation.enabled = true;
            var track = spineAnimation.state.SetAnimation(0, stateName, false);
            // Update(0) and Apply pose the skeleton with the new animation's first frame right
            // away instead of on the next frame.
            spineAnimation.state.Update(0f);
            spineAnimation.state.Apply(spineAnimation.skeleton);

            track.mixDuration = 0;
            // The handler is attached to this track entry only, so each Play call subscribes once
            // to its own entry.
            track.Complete += AnimationOff;
        }
    }

    void AnimationOff(Spine.TrackEntry trackEntry)
    {
        this.spineAnimation.enabled = false;
    }
}
