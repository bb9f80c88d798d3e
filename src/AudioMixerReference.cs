/*
 * Exposes an AudioMixer assigned in the inspector through a public field.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioMixerReference : MonoBehaviour {

	public AudioMixer aMixer;
}
