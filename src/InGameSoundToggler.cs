using UnityEngine;

/// <summary>
/// Forwards a UI button press to the game-wide sound toggle.
/// </summary>
public class InGameSoundToggler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void toggleSound()
    {
        GameController.instance.ToggleSound();
    }
}
