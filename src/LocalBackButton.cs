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

	/// <summary>
	/// Leaving a race that is being played is recorded as a lost game; the player goes back to
	/// the menu either way.
	/// </summary>
	public void leaveTheGame ()
	{
		bool playing = NearbyManager.instance.mraceState == NearbyManager.RaceState.Playing;
		NearbyManager.instance.RaceStateAborting ();
		NearbyManager.instance.LeaveTheGame ();
		if (playing)
			GameController.instance.PlayerAbandonedLocal ();
		GameController.instance.returnMainMenu (string.Empty);
	}
}
