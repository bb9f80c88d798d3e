using UnityEngine;

/// <summary>
/// Contains no behaviour.
/// </summary>
public class CustomCarController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
