/*
 * Slides the transform's local position from start to end at a constant speed and snaps it onto
 * end once it is within one frame's step. It then waits loopDelay and repeats, loopCount times, or
 * without end when loopCount is zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpecularityAnimator : MonoBehaviour {

	public Vector3 start;
	public Vector3 end;
	public float speed = 0.1f;
	public float loopDelay = 1f;
	public float startDelay;
	public int loopCount;

	Vector3 velocity;

	void Awake(){
		// Velocity is computed once here, so changes to start, end or speed after Awake do not
		// change it.
		velocity = (end - start).normalized * speed;
	}

	void OnEnable(){
		StartCoroutine( AnimateSpecularity() );
	}
	
	void OnDisable(){

	}

	void Update(){
	
	}
	
	IEnumerator AnimateSpecularity(){
		int count = 0;
		while (loopCount == 0 || count < loopCount){
			transform.localPosition = start;
			while(!transform.localPosition.Equals(end)){
				if (Vector3.Distance(transform.localPosition, end) < speed * Time.deltaTime){
					transform.localPosition = end;
				}else{
					transform.localPosition += velocity * Time.deltaTime;
				}
				yield return null;
			}
			
			yield return new WaitForSeconds(loopDelay);
			
			count++;
			
		}

		
	}



}
