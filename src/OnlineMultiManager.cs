using System;
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

// online listener
public class OnlineMultiManager : RealTimeMultiplayerListener
{
    public enum RaceState : int {
                    Idle,               // no room, nothing searched
                    Searching,          // in a room, waiting for the other player
                    SettingUp,          // both connected, handshake has not yet completed
                    Playing,            // handshake is complete, the race is ON!
                    Finished,           // race has finished (either of us crossed the finish line)
                    Aborted,            // a player left the race or lost connection
    };

    // races are one-on-one
    private const uint MinOpponents = 1, MaxOpponents = 1;
    private const uint GameVariant = 0;

    /// <summary>
    /// Made on first use and kept for the whole game, like the real-time room it listens to.
    /// </summary>
    public static OnlineMultiManager sInstance = null;

    public static OnlineMultiManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new OnlineMultiManager();
            }
            return sInstance;
        }
    }

    public RaceState mRaceState = RaceState.Idle;

    /// <summary>
    /// Set when an 'F' message arrives, reset before each new search.
    /// </summary>
    public bool mOppenentFinished;

    // the room was made by the invitation screen, so a failure means the screen was cancelled
    private bool mInviting;

    private string mMyParticipantId;

    private List<byte> _infoMessage;
    private List<byte> _positionMessage;
    private List<byte> _finalMessage;

    private OnlineMultiManager()
    {
        _infoMessage = new List<byte>();
        _positionMessage = new List<byte>();
        _finalMessage = new List<byte>();
    }

    /// <summary>
    /// Configures the platform with the invitation delegate, activates it and signs in silently;
    /// GooglePlayManager.CheckGooglePlayUI waits for mAuthentiated.
    /// </summary>
    public void ActivateGooglePlay()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .WithInvitationDelegate(OnInvitationReceived)
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        PlayGamesPlatform.Instance.Authenticate((bool success) =>
        {
            if (success)
            {
                GooglePlayManager.instance.mAuthentiated = true;
                Debug.Log("Silent login successful!");
            }
        }, true);
    }

    /// <summary>
    /// An invitation the player accepted before the game started also sets startWithInvitation,
    /// so GameController.CheckForInvitation starts from it.
    /// </summary>
    public void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
    {
        if (shouldAutoAccept)
        {
            GameController.instance.startWithInvitation = true;
        }
        GooglePlayManager.instance.CareInvitation(invitation);
    }


    /// <summary>
    /// Room creation
    /// </summary>
    public static void CreateQuickGame()
    {
        Instance.NewSearch(false);
        PlayGamesPlatform.Instance.RealTime.CreateQuickGame(MinOpponents, MaxOpponents, GameVariant, Instance);
    }

    public static void CreateWithInvitationScreen()
    {
        Instance.NewSearch(true);
        PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(MinOpponents, MaxOpponents, GameVariant, Instance);
    }

    public static void AcceptFromInbox()
    {
        Instance.NewSearch(false);
        GooglePlayManager.instance.mIncomingInvitation = null;
        PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(Instance);
    }

    public static void AcceptFromInboxOffline(Invitation invitation)
    {
        Instance.NewSearch(false);
        GooglePlayManager.instance.mIncomingInvitation = null;
        PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitation.InvitationId, Instance);
    }

    private void NewSearch(bool inviting)
    {
        mRaceState = RaceState.Searching;
        mOppenentFinished = false;
        mInviting = inviting;
    }
    /// Room creation end


    /// <summary>
    /// Room listener
    /// </summary>
    public void OnRoomSetupProgress(float percent)
    {
        Debug.Log("Room setup progress: " + percent + "%");
    }

    public void OnRoomConnected(bool success)
    {
        if (success)
        {
            Debug.Log("Room connected");
            GooglePlayManager.instance.WaitForOthers();
        }
        else if (mInviting)
        {
            // the invitation screen was closed without anybody invited
            mRaceState = RaceState.Idle;
            GooglePlayManager.instance.CancelInvitation();
        }
        else
        {
            GooglePlayManager.instance.StartCoroutine(GooglePlayManager.instance.LeaveToMainMenu());
        }
    }

    /// <summary>
    /// A search that is left (Back or its time-out) goes back through LeaveToMainMenu; after a race
    /// the state returns to Idle.
    /// </summary>
    public void OnLeftRoom()
    {
        Debug.Log("Left the room");
        GooglePlayManager.instance.StopWaiting();

        if (mRaceState == RaceState.Searching)
        {
            GooglePlayManager.instance.StartCoroutine(GooglePlayManager.instance.LeaveToMainMenu());
        }
        else
        {
            mRaceState = RaceState.Idle;
        }
    }

    /// <summary>
    /// The other player leaving while Playing is a win for this one, unless it had already
    /// finished; after Finished or Aborted a leave is ignored.
    /// </summary>
    public void OnPeersDisconnected(string[] participantIds)
    {
        Debug.Log("!!!!!PEERSDISCONNECTED!!!!");
        switch (mRaceState)
        {
            case RaceState.Searching:
                // left before the race was set up
                GooglePlayManager.instance.StopWaiting();
                PlayGamesPlatform.Instance.RealTime.LeaveRoom();
                break;
            case RaceState.SettingUp:
                mRaceState = RaceState.Aborted;
                PlayGamesPlatform.Instance.RealTime.LeaveRoom();
                GameController.instance.returnMainMenu("Other player left the game...");
                break;
            case RaceState.Playing:
                if (!mOppenentFinished)
                {
                    mRaceState = RaceState.Aborted;
                    GameController.instance.OpponentAbandoned();
                }
                break;
        }
    }

    /// <summary>
    /// This player leaving: a race that is being played counts as abandoned and goes back to the
    /// menu.
    /// </summary>
    public void LeaveRoom()
    {
        if (mRaceState == RaceState.Playing)
        {
            mRaceState = RaceState.Aborted;
            GameController.instance.PlayerAbandonedOnline();
            GameController.instance.returnMainMenu(string.Empty);
        }
        else if (mRaceState == RaceState.SettingUp)
        {
            mRaceState = RaceState.Aborted;
            GameController.instance.returnMainMenu(string.Empty);
        }

        PlayGamesPlatform.Instance.RealTime.LeaveRoom();
    }

    /// <summary>
    /// Keeps who is who once both are connected.
    /// </summary>
    public void SetRacers()
    {
        mMyParticipantId = PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId;

        foreach (Participant racer in PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants())
        {
            if (racer.ParticipantId != mMyParticipantId)
            {
                GameController.instance.otherPlayerId = racer.ParticipantId;
            }
        }
    }

    // after the room is connected
    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        if (data == null || data.Length < 1)
            return;

        // Headers: 'I' car info, 'R' ready, 'U' position, 'F' finish.
        char header = (char)data[0];

        if ((header == 'U' || header == 'F') && data.Length < 9)
            return;

        if (header == 'I')
        {
            // the same car info layout as a Nearby handshake
            if (!NearbyMessageListener.ReadPlayerInfo(data))
                return;

            // signal that i recieved player info
            GameController.instance.otherPlayerInfoFinished = true;
            Debug.Log("Other Player Information Recieved");
        }
        else if (header == 'U')
        {
            float posX = System.BitConverter.ToSingle(data, 1);
            float speed = System.BitConverter.ToSingle(data, 5);
            GameController.instance.playerTwo.GetComponent<OpponentController>().SetCarInformation(posX, speed);
        }
        else if (header == 'F')
        {
            // game finished
            float time = System.BitConverter.ToSingle(data, 1);
            float highSpeed = System.BitConverter.ToSingle(data, 5);
            GameController.instance.OnlineOpponentFinishedRace(time, highSpeed);
            mOppenentFinished = true;
        }
        else if (header == 'R')
        {
            // ready information
            GameController.instance.playerTwo.GetComponent<OpponentController>().readyToStart = true;
            Debug.Log("Other Player Ready To Start");
        }
    }

    /// <summary>
    /// Info layout after the 'I' byte: name;body;rims;disc;brake;stickerColour;stickerIndex;rimsIndex.
    /// </summary>
    public void BroadCastMyPlayerData()
    {
        var gc = GameController.instance;
        _infoMessage.Clear();
        _infoMessage.Add((byte)'I');

        string seperator = ";";
        string information = gc.playerName + seperator + gc.carBodyColor.ToString() + seperator + gc.carRimsColor.ToString() + seperator + gc.carDiscColor.ToString() + seperator + gc.carBreakColor.ToString() + seperator + gc.carStickerColor.ToString() + seperator + gc.playerStickerIndex.ToString() + seperator + gc.playerRimsIndex.ToString();

        _infoMessage.AddRange(Encoding.Default.GetBytes(information));
        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, _infoMessage.ToArray());
    }

    /// <summary>
    /// Sent only while Playing, unreliably, since a lost position is replaced by the next one.
    /// </summary>
    public void BroadCastMyPositionData(float posX, float speed)
    {
        if (mRaceState == RaceState.Playing)
        {
            _positionMessage.Clear();
            _positionMessage.Add((byte)'U');
            _positionMessage.AddRange(BitConverter.GetBytes(posX));
            _positionMessage.AddRange(BitConverter.GetBytes(speed));
            PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, _positionMessage.ToArray());
        }
    }

    public void BroadCastReadyMessage()
    {
        byte[] getReadyMsg = new byte[1];
        getReadyMsg[0] = (byte)'R';
        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, getReadyMsg);
    }

    public void FinishRace(float myTime, float mySpeed)
    {
        // Set before sending so later position broadcasts stop.
        mRaceState = RaceState.Finished;

        _finalMessage.Clear();
        _finalMessage.Add((byte)'F');
        _finalMessage.AddRange(BitConverter.GetBytes(myTime));
        _finalMessage.AddRange(BitConverter.GetBytes(mySpeed));
        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, _finalMessage.ToArray());
    }

    public void RaceStateFinished()
    {
        mRaceState = RaceState.Finished;
    }
    public void RaceStatePlaying()
    {
        mRaceState = RaceState.Playing;
    }
    public void RaceStateAborting()
    {
        mRaceState = RaceState.Aborted;
    }

}
