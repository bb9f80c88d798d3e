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
	/// Leaving is recorded as a lost game and the player goes back to the menu.
	/// </summary>
	public void leaveTheGame ()
	{
		NearbyManager.instance.RaceStateAborting ();
		NearbyManager.instance.LeaveTheGame ();
		GameController.instance.PlayerAbandonedLocal ();
		GameController.instance.returnMainMenu (string.Empty);
	}
}
