/*
 * Keeps the camera at its starting y and at z -10, while each physics step eases x toward a point
 * 2.5 units ahead of the Player-tagged transform.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

	private Transform m_Player;              // Reference to the player's transform.
	private float posY;

	private float targetPos;
	private float followSpeed = 10f;

	void Awake () {
		m_Player = GameObject.FindGameObjectWithTag("Player").transform;
		posY = transform.position.y;
	}

	void FixedUpdate () {
		// ... and change the desired camera position to face the player.
		TrackPlayer();
	}

	void TrackPlayer () {
		targetPos = m_Player.position.x + 2.5f;
		// Inside FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step the camera
		// closes 20% of the remaining gap each step.
		transform.position = new Vector3(Mathf.Lerp(transform.position.x, targetPos, Time.deltaTime * followSpeed), posY, -10f);
		
	}

	Vector3 SmoothApproach(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed){
		float t = Time.deltaTime * speed;
		Vector3 v = (targetPosition - pastTargetPosition) / t;
		Vector3 f = pastPosition - pastTargetPosition + v;
		return targetPosition - v + f * Mathf.Exp(-t);
	}
}
