/*
 * Drives a reel symbol's animation through whatever backend its children have: an Animator,
 * several SymbolSpineAniController components, or, only when none of those exist, one
 * SkeletonAnimation. Play starts the named state, falls back to "Stop" when that state is missing,
 * and can hook a completion callback. It also raises the listed renderers' sorting order for "Hit"
 * and drops it back to 0 for any other state.
 */
using UnityEngine;
using System;
using Spine.Unity;

public class SymbolAniComponent : MonoBehaviour 
{
   void Awake()
   {
      // Components are looked up once, and a single SkeletonAnimation is only searched for when no
      // controller is found.
      symbolAnimator = GetComponentInChildren<Animator>();

      spineController = GetComponentsInChildren<SymbolSpineAniController>();
      if( spineController == null || spineController.Length == 0 )
      {
         spineAnimation = GetComponentInChildren<SkeletonAnimation>();
      }
   }

   public void SetAnimationCompleteCallback(Action callback)
   {
      animationCompleteCallback = callback;
   }

   public void Play( string _stateName )
   {
      bool isHit = false;

      if( symbolAnimator != null )
      {
         // Only layer 0 is checked; a missing state plays "Stop" from the start.
         if( symbolAnimator.HasState( 0, Animator.StringToHash( _stateName ) ) == true )
         {
            symbolAnimator.Play( _stateName, -1, 0 );
         }
         else
         {
            symbolAnimator.Play( "Stop", -1, 0 );
         }
      }
      
      if( spineController != null && spineController.Length > 0 )
      {
         for( int i = 0; i < spineController.Length; i++ )
         {
            spineController[ i ].Play( _stateName );
         }

         if( animationCompleteCallback != null )
         {
            // Only the first controller's current track-0 entry is watched, so the callback fires
            // once per Play and not once per controller.
            spineController[ 0 ].spineAnimation.state.GetCurrent( 0 ).Complete += new Spine.AnimationState.TrackEntryDelegate(OnSpineAnimationComplete);
         }
      }
      else if( spineAnimation != null )
      {
         if( spineAnimation.state.Data.SkeletonData.FindAnimation( _stateName ) != null )
         {
            spineAnimation.AnimationName = _stateName;
            
            // Subscribed whatever the callback is; OnSpineAnimationComplete checks it for null.
            spineAnimation.state.GetCurrent( 0 ).Complete += new Spine.AnimationState.TrackEntryDelegate(OnSpineAnimationComplete);
         }
         else
         {
            spineAnimation.AnimationName = "Stop";
         }
      }
      
      if( _stateName == "Hit" )
      {
         isHit = true;
      }
      ChangeSortIdWhenHit( isHit );
   }
   
   private void OnSpineAnimationComplete( Spine.TrackEntry trackEntry )
   {
      if( animationCompleteCallback != null )
      {
         animationCompleteCallback();
      }
      
      // Removing a newly built delegate works because delegates compare by target and method,
      // which makes the callback fire only once per entry.
      trackEntry.Complete -= new Spine.AnimationState.TrackEntryDelegate(OnSpineAnimationComplete);
   }
   
   private void ChangeSortIdWhenHit( bool _isHit )
   {
      // isSortChanged lets repeated non-Hit plays skip the reset loop. Example: Hit sets
      // hitSortID, Idle sets 0, and a second Idle skips the loop.
      if( ObjsChangeSortLayerIDWhenHit == null ) return;

      if( _isHit == true )
      {
         foreach( Renderer r in ObjsChangeSortLayerIDWhenHit )
         {
            r.sortingOrder = hitSortID;
         }
         isSortChanged = false;
      }
      else
      {
         if( isSortChanged == true )
         {
            return;
         }
         foreach( Renderer r in ObjsChangeSortLayerIDWhenHit )
         {
            r.sortingOrder = 0;
         }
         isSortChanged = true;
      }
   }

   private Animator symbolAnimator;
   private SkeletonAnimation spineAnimation;
   private SymbolSpineAniController[] spineController;
   private Action animationCompleteCallback;

   /// <summary>
   /// Renderers lifted to hitSortID while "Hit" plays.
   /// </summary>
   [SerializeField]
   private Renderer[]   ObjsChangeSortLayerIDWhenHit;
   
   [SerializeField]
   private int          hitSortID;
   
   private Shader       SpriteDefaultShader;
   
   private bool         isSortChanged = false;
}
