using UnityEngine;

/// <summary>
/// UI hook for the button that leaves a local match.
/// </summary>
public class LocalBackButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void leaveTheGame ()
	{
		NearbyManager.instance.LeaveTheGame ();
	}
}
