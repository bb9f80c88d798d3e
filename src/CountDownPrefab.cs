/*
 * Runs a race countdown. StartCountDown plays the "Counting" animation. FinishCountDown marks both
 * racers' controllers as started, picking the controller types from the active scene's build
 * index, then plays the start sound. Start must run before either sound method is used, because it
 * sets aSource.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CountDownPrefab : MonoBehaviour {

    #region vars
    public AudioClip smallSound, startSound;
    public AudioSource aSource;
    public GameObject playerTwo;
    public GameObject playerOne;
    #endregion

    // Use this for initialization
    void Start () {
        // Replaces any AudioSource assigned in the Inspector with the one on this same object.
        aSource = GetComponent<AudioSource>();     
	}

    public void playStartSound()
    {
        // The start sound plays at 60% volume, while the small sound plays at full volume.
        aSource.PlayOneShot(startSound, 0.6f);
    }

    public void playSmallSound()
    {
        aSource.PlayOneShot(smallSound,1);
    }

    public void StartCountDown()
    {
        this.GetComponent<Animator>().Play("Counting");
    }

    public void FinishCountDown()
    {
        // Build index 1 races against an AIController. Indexes 2 and 3 use an OpponentController
        // and switch the player into multiplayer mode. Any other index starts no racer, but the
        // start sound still plays.
        if (SceneManager.GetActiveScene().buildIndex==1)
        {
            playerTwo.GetComponent<AIController>().gameStarted = true;
            // Time.time at this call becomes each controller's race start time.
            playerTwo.GetComponent<AIController>().startTime = Time.time;
            playerOne.GetComponent<CarController>().gameStarted = true;
            playerOne.GetComponent<CarController>().startTime = Time.time;
        }
        else if (SceneManager.GetActiveScene().buildIndex == 2)
        {
            // Here only the player's controller gets a startTime.
            playerTwo.GetComponent<OpponentController>().gameStarted = true;
            playerOne.GetComponent<CarController>().gameStarted = true;
            playerOne.GetComponent<CarController>().isMultiplayer = true;
            playerOne.GetComponent<CarController>().startTime = Time.time;
        }
        else if (SceneManager.GetActiveScene().buildIndex == 3)
        {
            playerTwo.GetComponent<OpponentController>().gameStarted = true;
            playerOne.GetComponent<CarController>().gameStarted = true;
            playerOne.GetComponent<CarController>().isMultiplayer = true;
            playerOne.GetComponent<CarController>().startTime = Time.time;
        }
        playStartSound();
        if(!GameController.instance.hidebanner)
        {
            NormalAdManager.instance.HideBanner();
        }        
    }
}
