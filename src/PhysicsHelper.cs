/*
 * Converts revolutions per minute to radians per second; 60 rpm gives about 6.28.
 */
using UnityEngine;

public class PhysicsHelper{

	private PhysicsHelper(){}

	public static float rpmToAngularVelocity(float rpm) {
		return rpm * 2.0f * Mathf.PI / 60.0f;
	}
}
