using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slides the camera sideways between the default, menu and stats views, then adds a small random
/// shake.
/// </summary>
public class MainMenuAnimation : MonoBehaviour {

	private Vector3 statsPosition;
	private Vector3 menuPosition;
	private Vector3 defaultPosition;
	private Vector3 viewPosition;
	
	private Transform camTransform;

	void Start () {

		camTransform = transform;

		defaultPosition = camTransform.position;

		// Menu and stats views sit 1.75 units to either side of the starting x, keeping the
		// starting y and z.
		menuPosition = new Vector3(1.75f,defaultPosition.y,defaultPosition.z);
		statsPosition = new Vector3(-1.75f,defaultPosition.y,defaultPosition.z);

	}

	public void moveToStatsPosition(){

		// Stops any slide or shake in progress, so a new target replaces the old one instead of
		// two moves fighting over the camera.
		StopAllCoroutines();

		viewPosition = statsPosition;
		StartCoroutine(moveToPosition(statsPosition,0.2f));

	}

	public void moveToMenuPosition(){

		StopAllCoroutines();
		
		viewPosition = menuPosition;
		StartCoroutine(moveToPosition(menuPosition,0.2f));

	}

	public void moveToDefaultPosition(){

		StopAllCoroutines();
		
		viewPosition = defaultPosition;
		StartCoroutine(moveToPosition(defaultPosition,0.2f));

	}

	IEnumerator moveToPosition(Vector3 pos, float step){

		if(camTransform.position.x != pos.x){

			// Stops within 0.05 of the target on x rather than on an exact match. The step shrinks
			// by 0.001 per tick, from 0.2 down to a floor of 0.001, so the move eases out.
			while(Mathf.Abs(camTransform.position.x - pos.x) > 0.05f){
				
				if(step <= 0){
					step = 0.001f;
				}
				
				camTransform.position = Vector3.MoveTowards(camTransform.position,pos,step);
				
				step -= 0.001f;
				
				yield return new WaitForSeconds(0.01f);
				
			}
			
		}
		
		// Uses the name overload, but shakeCamera is started by reference, so this call does not
		// stop that instance.
		StopCoroutine("shakeCamera");
		
		// Each finished move starts a shake, and each shake ends in another move, so the camera
		// keeps shaking around the view until StopAllCoroutines is called.
		StartCoroutine(shakeCamera());

	}

	IEnumerator shakeCamera(){

		float posX = viewPosition.x;

		// The new x is at most 0.2 from the view's x. With posX 1.75, the target falls between
		// 1.55 and 1.95.
		Vector3 nextPosition = new Vector3(Mathf.Clamp(posX + Random.Range(-0.2f,0.2f),posX-0.2f,posX+0.2f),camTransform.position.y,camTransform.position.z);

		yield return StartCoroutine(moveToPosition(nextPosition,0.001f));

	}

}
