/*
 * Keeps one persistent controller for a Nearby match: the race state, whether this device is
 * hosting and whether the opponent has finished. HostAGame and FindAGame reset the flags and hand
 * the actual advertising or discovery to NearbyMessageListener. Each then starts a watchdog
 * coroutine. The watchdog polls GameController.otherPlayerInfoFinished, which the listener sets
 * once the peer's handshake payload has been read, and it tears the session down if that never
 * happens. The RaceState helpers and LeaveTheGame are small setters and a disconnect call used by
 * other code.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Nearby;
using System.Collections.Generic;

public class NearbyManager : MonoBehaviour
{
    public static NearbyManager instance;

    public enum RaceState : int {
                    Searching,          // not yet attempted to set up
                    SettingUp,          // match is forming, handshake has not yet completed
                    Playing,            // handshake is complete, the race is ON!
                    Finished,           // race has finished (either of us crossed the finish line)
                    SetupFailed,        // some error occurred while setting up the match
                    Aborted,            // the player aborted the race or lost connection
    };
	
	public bool mOppenentFinished;

    public bool hosting;
	
	public RaceState mraceState;

    /// <summary>
    /// The first instance survives scene loads and any later copy destroys itself, so the static
    /// instance always points at the surviving object.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            mraceState = RaceState.Searching;
            mOppenentFinished = false;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        
    }

    public void InitializeNearby()
    {
        PlayGamesPlatform.InitializeNearby((client) =>
		{
            return;
        });
    }

  public void HostAGame()
  {
          // Both flags are cleared before the listener starts, so the watchdog cannot see a result
          // left over from an earlier match.
          mOppenentFinished = false;
          hosting = true;
          GameController.instance.otherPlayerInfoFinished = false;
          NearbyMessageListener.HostAGame();
          StartCoroutine(WaitingTimeOut());
  }

  public void FindAGame()
  {
          mOppenentFinished = false;
          hosting = false;
          GameController.instance.otherPlayerInfoFinished = false;
          NearbyMessageListener.FindAGame();

          StartCoroutine(WaitingTimeOut());
  }

    IEnumerator WaitingTimeOut()
    {
        float timer = 0;

        // Polls every 0.5 s and counts in the same steps, so it gives up after 14 checks, about 7
        // seconds, unless the other player's info arrives first.
        while (!GameController.instance.otherPlayerInfoFinished && timer < 7)
        {
            timer += 0.5f;
            yield return new WaitForSeconds(0.5f);
        }
        if (!GameController.instance.otherPlayerInfoFinished)
        {
            // timeout.........
            if (hosting)
            {
                Debug.Log("Stoping Advertisment"); 
                PlayGamesPlatform.Nearby.StopAdvertising();
                // Nulling sInstance drops the listener's buffers and peer list, and a new one is
                // built on the next HostAGame or FindAGame.
                PlayGamesPlatform.Nearby.StopAllConnections();
                NearbyMessageListener.sInstance = null; 
                var fader = GameObject.FindGameObjectWithTag("Fader");
                var faderScript = fader.GetComponent<Fader>();
                faderScript.StartCoroutine("FadeOut", "No Players Found!");
                hosting = false;
            } else
            {
                // we didn't find a game (nobody is hosting)
                PlayGamesPlatform.Nearby.StopDiscovery(PlayGamesPlatform.Nearby.GetServiceId());
                PlayGamesPlatform.Nearby.StopAllConnections();
                NearbyMessageListener.sInstance = null; 
                var fader = GameObject.FindGameObjectWithTag("Fader");
                var faderScript = fader.GetComponent<Fader>();
                faderScript.StartCoroutine("FadeOut", "No Players Found!");
            }
        }
    }

    public void RaceStateFinished()
    {
        mraceState = NearbyManager.RaceState.Finished;
    }
    public void RaceStatePlaying()
    {
        mraceState = NearbyManager.RaceState.Playing;
    }
    public void RaceStateAborting()
    {
        mraceState = RaceState.Aborted;
    }

    public void LeaveTheGame()
    {
        PlayGamesPlatform.Nearby.StopAllConnections();
    }

}
