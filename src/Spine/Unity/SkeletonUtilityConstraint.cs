/*
 * Abstract base for a constraint on a bone object. It registers itself with the ancestor
 * SkeletonUtility when enabled and unregisters when disabled. Subclasses implement DoUpdate.
 */
using UnityEngine;

namespace Spine.Unity {
	[RequireComponent(typeof(SkeletonUtilityBone))]
	[ExecuteInEditMode]
	public abstract class SkeletonUtilityConstraint : MonoBehaviour {
		protected SkeletonUtilityBone utilBone;
		protected SkeletonUtility skeletonUtility;

		abstract public void DoUpdate ();

		/// <summary>
		/// An override must call base.OnEnable. Otherwise utilBone and skeletonUtility are never
		/// set.
		/// </summary>
		protected virtual void OnEnable () {
			utilBone = GetComponent<SkeletonUtilityBone>();
			skeletonUtility = transform.GetComponentInParent<SkeletonUtility>();
			skeletonUtility.RegisterConstraint(this);
		}

		protected virtual void OnDisable () {
			skeletonUtility.UnregisterConstraint(this);
		}
	}
}
