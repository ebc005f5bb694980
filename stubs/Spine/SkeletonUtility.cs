// Stand-in for the Spine runtime's Unity components SkeletonUtility and SkeletonUtilityBone
// (namespace Spine.Unity). The stand-in has no bones: SkeletonUtility keeps the list of
// constraints registered with it (SkeletonUtilityConstraint in src/Spine/Unity registers itself
// when enabled and unregisters when disabled); SkeletonUtilityBone is a plain marker component.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonUtility : MonoBehaviour
    {
        [System.NonSerialized]
        private List<SkeletonUtilityConstraint> constraints = new List<SkeletonUtilityConstraint>();

        public void RegisterConstraint(SkeletonUtilityConstraint constraint)
        {
            if (!constraints.Contains(constraint)) constraints.Add(constraint);
        }

        public void UnregisterConstraint(SkeletonUtilityConstraint constraint)
        {
            constraints.Remove(constraint);
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
    }
}
