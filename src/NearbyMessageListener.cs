/*
 * Runs the two-device Nearby handshake and the in-race messaging. A host advertises and answers
 * connection requests, while a seeker discovers endpoints and sends a request. Each side sends an
 * 'I' message with its name, five car colours and its sticker and rims indexes, then reads the
 * peer's copy into GameController's otherPlayer fields. It also records the peer's endpoint, sets
 * otherPlayerInfoFinished and starts the local race. After that, 'U' position updates, 'R' ready
 * signals and 'F' finish results go to the one recorded endpoint and are decoded in
 * OnMessageReceived. All state lives in the static sInstance, replaced on each new host or search.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Nearby;

// nearby listener
public class NearbyMessageListener : IMessageListener
{

    /// <summary>
    /// Read by the static callbacks, which have no instance of their own; NearbyManager sets it to
    /// null when a search times out.
    /// </summary>
    public static NearbyMessageListener sInstance = null;

    private List<byte> _infoMessage;
    private List<byte> _positionMessage;
    private List<byte> _finalMessage;
    /// <summary>
    /// Holds at most one endpoint id, the connected peer, and every send in this class goes to this
    /// list.
    /// </summary>
    private List<string> _messageEndPoint;



    /// <summary>
    /// One shared discovery listener; it always writes into whatever sInstance is current.
    /// </summary>
    private static GameDiscovery gameListener = new GameDiscovery();

    private NearbyMessageListener()
    {
        _infoMessage = new List<byte>();
        _positionMessage = new List<byte>();
        _finalMessage = new List<byte>();
        _messageEndPoint = new List<string>();
    }


    
    /// <summary>
    /// Hosting
    /// </summary>
    public static void HostAGame()
    {
        // A fresh listener per attempt, so buffers and the peer list never carry over from a
        // previous match.
        sInstance = new NearbyMessageListener();
        List<String> appIdentifiers = new List<String>();
        appIdentifiers.Add(PlayGamesPlatform.Nearby.GetAppBundleId());
        var fader = GameObject.FindGameObjectWithTag("Fader");
        var faderScript = fader.GetComponent<Fader>();
        faderScript.StartCoroutine("FadeIn", "Searching Opponent...");
        // Discoverers see the player's name plus "'s Game", and incoming requests go to
        // HandShakeListener.
        PlayGamesPlatform.Nearby.StartAdvertising(
            GameController.instance.playerName + "'s Game",
            appIdentifiers,
            TimeSpan.FromSeconds(0),  // infinite advertising
            (result) =>
            {
                Debug.Log("OnAdvertisingResult: " + result.Status);
                if (result.Status == ResponseStatus.Success)
                {
                    Debug.Log("Advertising Started");
                }
                // we're advertising
            },
            HandShakeListener);
    }


    /// <summary>
    /// Searching
    /// </summary>
    public static void FindAGame()
    {
        sInstance = new NearbyMessageListener();
        var fader = GameObject.FindGameObjectWithTag("Fader");
        var faderScript = fader.GetComponent<Fader>();
        faderScript.StartCoroutine("FadeIn", "Searching Opponent...");
        PlayGamesPlatform.Nearby.StartDiscovery(PlayGamesPlatform.Nearby.GetServiceId(), TimeSpan.FromSeconds(0), gameListener);  // infinite discovery
    }
    
    /// Hosting end


    /// <summary>
    /// Join the game
    /// </summary>
    internal class GameDiscovery : IDiscoveryListener
    {

        /// <summary>
        /// Seeker side: for each endpoint found, sends a connection request carrying this player's
        /// info and, if the host accepts, reads the host's info from the response payload.
        /// </summary>
        public void OnEndpointFound(EndpointDetails discoveredEndpoint)
        {
            var gc = GameController.instance;
            //send player information
            NearbyMessageListener.sInstance._infoMessage.Clear();
            // ReadPlayerInfo on the other device skips this 'I' header byte without checking it.
            NearbyMessageListener.sInstance._infoMessage.Add((byte)'I');
            
            string playerName = gc.playerName;
            string bodyColor = gc.carBodyColor.ToString();
            string rimsColor = gc.carRimsColor.ToString();
            string discColor = gc.carDiscColor.ToString();
            string breakColor = gc.carBreakColor.ToString();
            string stickerColor = gc.carStickerColor.ToString();
            string seperator = ";";
            int stickerIndex = gc.playerStickerIndex;
            int rimsIndex = gc.playerRimsIndex;

            // Field order must match ReadPlayerInfo's tokens: 0 name, 1 to 5 colours, 6 sticker
            // index, 7 rims index; e.g. a player with sticker 3 and rims 2 produces a string
            // ending in ";3;2".
            string information = playerName + seperator + bodyColor + seperator + rimsColor + seperator + discColor + seperator + breakColor + seperator + stickerColor + seperator + stickerIndex.ToString() + seperator + rimsIndex.ToString();

            // Encoding.Default depends on the platform, and the peer decodes with its own default
            // encoding.
            NearbyMessageListener.sInstance._infoMessage.AddRange(Encoding.Default.GetBytes(information));
            var msg = NearbyMessageListener.sInstance._infoMessage.ToArray();

            PlayGamesPlatform.Nearby.SendConnectionRequest(
                gc.playerName,
                discoveredEndpoint.EndpointId,
                msg,
                (response) =>
                {
                    // A refused or failed request records nothing and leaves
                    // otherPlayerInfoFinished false, so NearbyManager's timeout ends the search.
                    if (response.ResponseStatus != ConnectionResponse.Status.Accepted)
                        return;

                    // add the player to the list for messages when connected
                    NearbyMessageListener.sInstance._messageEndPoint.Clear();
                    NearbyMessageListener.sInstance._messageEndPoint.Add(discoveredEndpoint.EndpointId);

                    // The peer endpoint is kept even when the payload is rejected; only the flag
                    // and the race start are skipped.
                    if (!NearbyMessageListener.ReadPlayerInfo(response.Payload))
                        return;

                    // signal that i recieved player info
                    gc.otherPlayerInfoFinished = true;

                    Debug.Log("Other Player Information Recieved");

                    PlayGamesPlatform.Nearby.StopDiscovery(PlayGamesPlatform.Nearby.GetServiceId());
                    // With the state at SettingUp, a disconnect from the peer from now on aborts
                    // the race and returns to the menu.
                    NearbyManager.instance.mraceState = NearbyManager.RaceState.SettingUp;
                    gc.StartLocalRace();
                },
                NearbyMessageListener.sInstance);
        }

        public void OnEndpointLost(string lostEndpointId)
        {
            Debug.Log("!!!!!ENDPOINTLOST!!!!");
        }
    }


    /// <summary>
    /// Hand shake listener
    /// </summary>
    public static bool ReadPlayerInfo(byte[] payload)
    {
        // All validation runs before any GameController field is written, so a rejected payload
        // leaves the previous opponent data untouched.
        if (payload == null || payload.Length < 1)
            return false;

        // Skips the one-byte header; a payload of just the header decodes to an empty string,
        // splits into one token and fails the count check.
        string receivedInformations = Encoding.Default.GetString(payload, 1, payload.Length - 1);
        // ";"[0] is the char ';', and tokens past index 7 are ignored.
        string[] tokens = receivedInformations.Split(";"[0]);
        if (tokens.Length < 8)
            return false;

        int stickerIndex, rimsIndex;
        if (!int.TryParse(tokens[6], out stickerIndex) || !int.TryParse(tokens[7], out rimsIndex))
            return false;
        // 14 passes even if it lies outside stickerSprites, since MenuCar treats it as no sticker;
        // any other index must be a valid array slot.
        if (stickerIndex != 14 && (stickerIndex < 0 || stickerIndex >= StickerManager.instance.stickerSprites.Length))
            return false;
        if (rimsIndex < 0 || rimsIndex >= RimsManager.instance.rimsSprites.Length)
            return false;

        var gc = GameController.instance;
        gc.otherPlayerName = tokens[0];
        gc.otherPlayerBodyColor = ColorStringConverter.instance.StringToColor(tokens[1]);
        gc.otherPlayerRimsColor = ColorStringConverter.instance.StringToColor(tokens[2]);
        gc.otherPlayerDiscColor = ColorStringConverter.instance.StringToColor(tokens[3]);
        gc.otherPlayerBreakColor = ColorStringConverter.instance.StringToColor(tokens[4]);
        gc.otherPlayerStickerColor = ColorStringConverter.instance.StringToColor(tokens[5]);
        gc.otherPlayerStickerIndex = stickerIndex;
        gc.otherPlayerRimsIndex = rimsIndex;
        return true;
    }

    /// <summary>
    /// Static so it can be passed to StartAdvertising; it forwards each request to the current
    /// sInstance.
    /// </summary>
    private static void HandShakeListener(ConnectionRequest request)
    {
        Debug.Log("Received connection request: " 
                  + request.RemoteEndpoint.DeviceId + " "
                  + request.RemoteEndpoint.EndpointId + " "
                  + request.RemoteEndpoint.Name);
        NearbyMessageListener.sInstance.AcceptRequest(request);
    }



    /// <summary>
    /// Host side: records the requester as the peer, builds this player's 'I' reply in the same
    /// layout as OnEndpointFound, then reads the requester's info.
    /// </summary>
    public void AcceptRequest(ConnectionRequest req)
    {
        var gc = GameController.instance;

        Debug.Log("Accepted Request");

        // make sure the discovered guys can send messages back to us
        _messageEndPoint.Clear();
        _messageEndPoint.Add(req.RemoteEndpoint.EndpointId);

        //send the info back
        _infoMessage.Clear();
        _infoMessage.Add((byte)'I');

           
          
            
        string playerName = gc.playerName;
        string bodyColor = gc.carBodyColor.ToString();
        string rimsColor = gc.carRimsColor.ToString();
        string discColor = gc.carDiscColor.ToString();
        string breakColor = gc.carBreakColor.ToString();
        string stickerColor = gc.carStickerColor.ToString();
        string seperator = ";";
        int stickerIndex = gc.playerStickerIndex;
        int rimsIndex = gc.playerRimsIndex;

        string information = playerName + seperator + bodyColor + seperator + rimsColor + seperator + discColor + seperator + breakColor + seperator + stickerColor + seperator + stickerIndex.ToString() + seperator + rimsIndex.ToString();

        _infoMessage.AddRange(Encoding.Default.GetBytes(information));
        var acceptMessage = _infoMessage.ToArray();

        //extract the info
        if (!ReadPlayerInfo(req.Payload))
            return;

        // Passing this makes OnMessageReceived handle the peer's later messages.
        PlayGamesPlatform.Nearby.AcceptConnectionRequest(req.RemoteEndpoint.EndpointId, acceptMessage, this);

            // signal that i recieved player info
            gc.otherPlayerInfoFinished = true;
            Debug.Log("Other Player Information Recieved");

        // Advertising stops only after a successful handshake, so a rejected request does not end
        // hosting.
        PlayGamesPlatform.Nearby.StopAdvertising();
        // start the local race
        gc.StartLocalRace();
    }

    // after the handshake
    public void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage)
    {
        if (data == null || data.Length < 1)
            return;

        char header = (char)data[0];

        // 'U' and 'F' need 9 bytes, the header plus two 4-byte floats at offsets 1 and 5, so an
        // 8-byte 'U' is dropped. Unknown headers fall through and are ignored.
        if ((header == 'U' || header == 'F') && data.Length < 9)
            return;

        if (header == 'U')
        {
            float posX = System.BitConverter.ToSingle(data, 1);
            float speed = System.BitConverter.ToSingle(data, 5);
            GameController.instance.playerTwo.GetComponent<OpponentController>().SetCarInformation(posX, speed);
        } else if (header == 'F')
        {
            // game finished
            float time = System.BitConverter.ToSingle(data, 1);
            float highSpeed = System.BitConverter.ToSingle(data, 5);
            // Results are handed to GameController before the flag marks the opponent as finished.
            GameController.instance.LanOpponentFinishedRace(time, highSpeed);
            NearbyManager.instance.mOppenentFinished = true;
        } else if (header == 'R')
        {
            // ready information
            GameController.instance.playerTwo.GetComponent<OpponentController>().readyToStart = true;
            Debug.Log("Other Player Ready To Start");
        } 
    }

    /// <summary>
    /// Sends only while the race state is Playing, as a 9-byte 'U' message over the unreliable
    /// channel.
    /// </summary>
    public void BroadCastMyPositionData(float posX, float speed)
    {
        if (NearbyManager.instance.mraceState == NearbyManager.RaceState.Playing)
        {
            _positionMessage.Clear();
            _positionMessage.Add((byte)'U');
            _positionMessage.AddRange(BitConverter.GetBytes(posX));
            _positionMessage.AddRange(BitConverter.GetBytes(speed));
            var msg = _positionMessage.ToArray();
            Debug.Log("Sending my update message  " + msg + " to all players in the room");
            PlayGamesPlatform.Nearby.SendUnreliable(_messageEndPoint, msg);
        }
    }

    /// <summary>
    /// A single 'R' byte over the reliable channel; the peer marks its opponent car as ready to
    /// start.
    /// </summary>
    public void BroadCastReadyMessage()
    {
        byte[] getReadyMsg = new byte[1];
        getReadyMsg[0] = (byte)'R';
        PlayGamesPlatform.Nearby.SendReliable(_messageEndPoint, getReadyMsg);
    }


    public void FinishRace(float myTime, float mySpeed)
    {
        // Set before sending, so a disconnect after this point falls outside the handled states
        // and no longer aborts to the menu.
        NearbyManager.instance.mraceState = NearbyManager.RaceState.Finished;

        // send my data to other guys with 'F' as the first data
        _finalMessage.Clear();
        _finalMessage.Add((byte)'F');
        _finalMessage.AddRange(BitConverter.GetBytes(myTime));
        _finalMessage.AddRange(BitConverter.GetBytes(mySpeed));
        var msg = _finalMessage.ToArray();
        Debug.Log("Sending my update message  " + msg + " to all players in the room");
        PlayGamesPlatform.Nearby.SendReliable(_messageEndPoint, msg);
    }

    public void OnRemoteEndpointDisconnected(string remoteEndpointId)
    {
        Debug.Log("!!!!!REMOTEENDPOINTDISCONNECTED!!!!");
        // SettingUp, Playing and Searching are handled alike, while Finished, SetupFailed and
        // Aborted ignore the disconnect.
        switch (NearbyManager.instance.mraceState) 
        {
            case NearbyManager.RaceState.SettingUp:
                // An id equal to this device's own endpoint means the local side disconnected,
                // which is not treated as the peer leaving.
                if (String.Equals(remoteEndpointId, PlayGamesPlatform.Nearby.LocalEndpointId()))
                {
                    // we disconnected ourselves, ignoring
                }
                else
                {
                    // we lost connection, aborting race
                    NearbyManager.instance.mraceState = NearbyManager.RaceState.Aborted;
                    GameController.instance.returnMainMenu("Other player left the game...");
                }
                break;
            case NearbyManager.RaceState.Playing:
                if (String.Equals(remoteEndpointId, PlayGamesPlatform.Nearby.LocalEndpointId()))
                {
                    // we disconnected ourselves, ignoring
                }
                else
                {
                    // we lost connection, aborting race
                    NearbyManager.instance.mraceState = NearbyManager.RaceState.Aborted;
                    GameController.instance.returnMainMenu("Other player left the game...");
                }
                break;
            case NearbyManager.RaceState.Searching:
                if (String.Equals(remoteEndpointId, PlayGamesPlatform.Nearby.LocalEndpointId()))
                {
                    // we disconnected ourselves, ignoring
                }
                else
                {
                    // we lost connection, aborting race
                    NearbyManager.instance.mraceState = NearbyManager.RaceState.Aborted;
                    GameController.instance.returnMainMenu("Other player left the game...");
                }
                break;
        }
    }

}
