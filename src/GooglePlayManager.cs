/*
 * Keeps a single persistent object that links the main menu to Play Games sign-in and to the
 * real-time race flow run by OnlineMultiManager. A coroutine polls mAuthentiated and tells the
 * menu once sign-in succeeds. Menu actions reset GameController's otherPlayerInfoFinished flag,
 * fade the screen in, then ask OnlineMultiManager to create or join a room. Timeout coroutines
 * watch the race state or the connected participant count, then either start the race or fade out
 * and leave.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using System.Collections;

public class GooglePlayManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves in Awake, so other
    /// scripts reach this object through this field.
    /// </summary>
    public static GooglePlayManager instance;

    public bool mAuthenticating = false;
    /// <summary>
    /// Becomes true only in the sign-in callback of AuthenticateNormal; CheckGooglePlayUI waits on
    /// it.
    /// </summary>
    public bool mAuthentiated = false;

    /// <summary>
    /// Holds the latest invitation passed to CareInvitation; StartFromOfflineInbox accepts it only
    /// when it is not null.
    /// </summary>
    public Invitation mIncomingInvitation;

    public MainMenuController mainMenuControl;

    /// <summary>
    /// Handle for the running WaitOthers coroutine, so StopWaiting can end it; null when no wait is
    /// running.
    /// </summary>
    private Coroutine waitOthersRoutine;

    
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(this.gameObject);
            mAuthentiated = false;

            // Lets the first instance find and notify the main menu right away when it wakes in
            // the scene with build index 0.
            OnSceneChanged();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        ActivateGooglePlay();
        // Awake cleared mAuthentiated, so the coroutine yields before it reaches mainMenuControl,
        // and the lookup on the next line runs before the coroutine uses it.
        StartCoroutine(CheckGooglePlayUI());
        mainMenuControl = GameObject.FindGameObjectWithTag("MainMenuControl").GetComponent<MainMenuController>();
    }

    public void OnSceneChanged()
    {
        // The lookup runs only in the scene at build index 0; in other scenes mainMenuControl
        // keeps its earlier value.
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
        {
            mainMenuControl = GameObject.FindGameObjectWithTag("MainMenuControl").GetComponent<MainMenuController>();
            mainMenuControl.PlayGamesAuthorised();
        }
    }

    public void ActivateGooglePlay()
    {
        OnlineMultiManager.Instance.ActivateGooglePlay();
    }

    IEnumerator CheckGooglePlayUI()
    {
        while(!mAuthentiated)
        {
            yield return new WaitForSeconds(3f);
        }

        mainMenuControl.PlayGamesAuthorised();
    }

    public void AuthenticateNormal()
    {
        // The buttons stay disabled until the callback fires, whether sign-in succeeds or fails.
        mainMenuControl.DisableAllButtons();
        mAuthenticating = true;
        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            mAuthenticating = false;
            if (success)
            {
                mAuthentiated = true;
                Debug.Log("Login successful!");

                mainMenuControl.InComingInvitation();
            }
            else
            {
            }

            mainMenuControl.EnableAllButtons();

        }, false);
    }

    
    /// <summary>
    /// Hands the number of invitations to onCount once Play Games has answered.
    /// </summary>
    public void GetInvitations(System.Action<int> onCount)
    {
        PlayGamesPlatform.Instance.RealTime.GetAllInvitations((Invitation[] invitations) =>
        {
            onCount(invitations.Length);
        });
    }

    public void FindOpponent()
    {
        // Starts a quick match only when playerMoney covers onlineMatchCost; otherwise the menu
        // shows a warning and nothing else changes.
        if (GameController.instance.playerMoney >= GameController.instance.onlineMatchCost)
        {
            GameController.instance.otherPlayerInfoFinished = false;

            GameObject fader = GameObject.FindGameObjectWithTag("Fader");
            Fader faderScript = fader.GetComponent<Fader>();
            faderScript.StartCoroutine("FadeIn", "<i>use back button to</i> <b>CANCEL</b> // Searching Opponent...");

            OnlineMultiManager.CreateQuickGame();

            // Watches mRaceState so that a search which never finds an opponent is ended.
            StartCoroutine(SearchingTimeOut());
        }
        else
        {
            mainMenuControl.DisplayWarning("Not enough Money!!!");
        }

    }

    public IEnumerator SearchingTimeOut()
    {
        yield return null;

        int timer = 0;

        // The timer ticks once per second, so after about 300 seconds (five minutes) the loop
        // stops even if the state is still Searching.
        while(OnlineMultiManager.Instance.mRaceState==OnlineMultiManager.RaceState.Searching && timer < 300)
        {
            
            timer++;
            

            yield return new WaitForSeconds(1);
        }

        // If the loop ended because the state changed, the room is kept; the room is left only
        // when the search is still running after the timeout.
        if(OnlineMultiManager.Instance.mRaceState == OnlineMultiManager.RaceState.Searching)
        {
            OnlineMultiManager.Instance.LeaveRoom();

            yield return null;
        }

    }

    public void OpenPendingInvitations()
    {
        StartCoroutine(openPending());
    }

    IEnumerator openPending()
    {
        GameController.instance.otherPlayerInfoFinished = false;

        GameObject fader = GameObject.FindGameObjectWithTag("Fader");
        Fader faderScript = fader.GetComponent<Fader>();
        // Waits for the fade-in coroutine to finish before accepting from the inbox.
        yield return faderScript.StartCoroutine("FadeIn", "<i>use back button to</i> <b>CANCEL</b> // Searching Opponent...");

        OnlineMultiManager.AcceptFromInbox();
    }

    public void WaitForOthers()
    {
        waitOthersRoutine = StartCoroutine(WaitOthers());
    }

    public void StopWaiting()
    {
        if (waitOthersRoutine != null)
        {
            StopCoroutine(waitOthersRoutine);
            waitOthersRoutine = null;
        }
    }

    IEnumerator WaitOthers()
    {
        bool waiting = true;

        int waittime = 0;

        while(waiting)
        {
            if(PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants().Count == 2)
            {
                waiting = false;
            }
            else
            {
                waittime++;

                // Each failed poll adds one; on the sixth failure (waittime 6 > 5) the loop stops,
                // about six seconds after it started.
                if(waittime > 5)
                {  
                    waiting = false;
                    Debug.Log("Other Player Not Connected");
                }
                
            }

            yield return new WaitForSeconds(1);
        }

        // The count is read again after the final one-second wait, so a participant who connects
        // during that wait still starts the race.
        if(PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants().Count == 2)
        {
            Debug.Log("Two Players Connected");
            // The race state moves to SettingUp, racers are set and this player's data is sent,
            // and only then does GameController start the race.
            OnlineMultiManager.Instance.mRaceState = OnlineMultiManager.RaceState.SettingUp;
            OnlineMultiManager.Instance.SetRacers();
            OnlineMultiManager.Instance.BroadCastMyPlayerData();

            GameController.instance.StartOnlineRace();
        }
        else
        {
            GameObject fader = GameObject.FindGameObjectWithTag("Fader");
            Fader faderScript = fader.GetComponent<Fader>();
            faderScript.StartCoroutine("FadeOut", "No players found for now...");
        }

    }

    public void CancelInvitation()
    {
        MainMenuController menuControl = GameObject.FindWithTag("MainMenuControl").GetComponent<MainMenuController>();

        // The menu's cancel button is switched off only when a MainMenuController was found; the
        // fade-out runs either way.
        if(menuControl)
        {
            menuControl.CancelButtonOff();
        }

        GameObject fader = GameObject.FindGameObjectWithTag("Fader");
        Fader faderScript = fader.GetComponent<Fader>();
        faderScript.StartCoroutine("FadeOut", "Cancelled Invitation...");
    }

    public void OpenInviteMenu()
    {
        StartCoroutine(inviteMenuOpening());
    }

    IEnumerator inviteMenuOpening()
    {
        GameController.instance.otherPlayerInfoFinished = false;

        GameObject fader = GameObject.FindGameObjectWithTag("Fader");
        Fader faderScript = fader.GetComponent<Fader>();
        yield return faderScript.StartCoroutine("FadeIn", "<i>use back button to</i> <b>CANCEL</b> // Searching Opponent...");

        OnlineMultiManager.CreateWithInvitationScreen();
    }

    /// <summary>
    /// Like GetInvitations, this hands the first pending invitation, or null, to onInvitation once
    /// Play Games has answered.
    /// </summary>
    public void PendinInvitation(System.Action<Invitation> onInvitation)
    {
        // Only the first invitation is passed on and any others are ignored; an empty list passes
        // null.
        Invitation invi = null;
        PlayGamesPlatform.Instance.RealTime.GetAllInvitations((Invitation[] invitations) =>
        {
            if(invitations.Length > 0)
            {
                invi = invitations[0];
            }
            else
            {
                invi = null;
            }
            onInvitation(invi);
        });
    }

    public void StartFromOfflineInbox()
    {
        if(mIncomingInvitation!=null)
        {
            OnlineMultiManager.AcceptFromInboxOffline(mIncomingInvitation);
        }
    }

    public void CareInvitation(Invitation invi)
    {
        Debug.Log("!!!!!!!!!!!!!!!!!!CAREINVITATION!!!!!!!!!!!!!!!!");
        mIncomingInvitation = invi;

        // The invitation is always stored, but the menu is told about it only in the scene at
        // build index 0.
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0)
        {
            mainMenuControl.InComingInvitation();
        }
    }

    public IEnumerator LeaveToMainMenu()
    {
        GameObject fader = GameObject.FindGameObjectWithTag("Fader");
        Fader faderScript = fader.GetComponent<Fader>();
        // The state is set to Idle and the room is left only after the fade-out has finished.
        yield return faderScript.StartCoroutine("FadeOut", "No players available for now. Please try again...");

        OnlineMultiManager.Instance.mRaceState = OnlineMultiManager.RaceState.Idle;

        OnlineMultiManager.Instance.LeaveRoom();
    }

}
