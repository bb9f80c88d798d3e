// Stand-in for Google Play Games real-time multiplayer (GooglePlayGames.BasicApi.Multiplayer): rooms for two,
// invitations and messages passed between games through the relay folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Participant
    {
        public string ParticipantId { get; private set; }

        internal Participant(string id)
        {
            ParticipantId = id;
        }
    }

    public class Invitation
    {
        public string InvitationId { get; private set; }
        public Participant Inviter { get; private set; }

        internal Invitation(string id, string inviter)
        {
            InvitationId = id;
            Inviter = new Participant(inviter);
        }
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    // Folder layout: players/<name> (alive while signed in), rooms/<id> (an open room: "quick" or "invite", owner),
    // invitations/<invitee>/<room id> (the inviter), inbox/<name>/ (J join, L leave, M message).
    public class RealTimeMultiplayerClient
    {
        readonly PlayGamesPlatform platform;
        RealTimeMultiplayerListener listener;
        string roomId;
        string invitee;
        bool connected;
        readonly List<string> members = new List<string>();
        readonly HashSet<string> delivered = new HashSet<string>();
        readonly HashSet<string> acceptedBeforeStart = new HashSet<string>();

        internal RealTimeMultiplayerClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        string Me { get { return platform.player; } }

        // Invitations already waiting when the player signs in count as accepted from outside the game.
        internal void SignedIn()
        {
            Relay.Touch(Path.Combine(Relay.Dir("players"), Me));
            foreach (Invitation invitation in Invitations())
                acceptedBeforeStart.Add(invitation.InvitationId);
        }

        /// <summary>
        /// Ignores minOpponents, maxOpponents and variant, which Play Games uses to match players.
        /// It joins the oldest live quick room opened by another player, or opens its own. Room ids
        /// begin with the creation ticks and are sorted ordinally, so the first in order is the
        /// oldest. The first joiner to move a room file away takes that room.
        /// </summary>
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Close();
            this.listener = listener;
            foreach (string file in OpenRooms())
            {
                string[] room = Room(file);
                if (room[0] == "quick" && room[1] != Me && Join(Path.GetFileName(file), room[1]))
                    return;
            }
            Open("quick");
            Debug.Log("Play Games: quick game, waiting for an opponent");
        }

        /// <summary>
        /// Shows no invitation screen, where Play Games lets the user pick whom to invite. It
        /// invites the other player whose file in players was touched most recently. When there is
        /// no such player, it calls OnRoomConnected(false) through platform.Later.
        /// </summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Close();
            this.listener = listener;
            string other = null;
            DateTime last = DateTime.MinValue;
            foreach (string file in Directory.GetFiles(Relay.Dir("players")))
                if (Path.GetFileName(file) != Me && File.GetLastWriteTimeUtc(file) > last)
                {
                    other = Path.GetFileName(file);
                    last = File.GetLastWriteTimeUtc(file);
                }
            if (other == null)
            {
                Debug.Log("Play Games: invitation screen closed, nobody to invite");
                platform.Later(() => listener.OnRoomConnected(false));
                return;
            }
            Open("invite");
            invitee = other;
            Relay.Write(Path.Combine(Relay.Dir("invitations", other), roomId), Me);
            Debug.Log("Play Games: invitation screen, invited " + other);
        }

        /// <summary>
        /// Shows no inbox, where Play Games lets the user choose an invitation. It accepts the
        /// first waiting invitation in ordinal order of room id.
        /// </summary>
        public void AcceptFromInbox(RealTimeMultiplayerListener listener)
        {
            List<Invitation> invitations = Invitations();
            if (invitations.Count > 0)
            {
                AcceptInvitation(invitations[0].InvitationId, listener);
                return;
            }
            Close();
            Debug.Log("Play Games: invitation inbox is empty");
            platform.Later(() => listener.OnRoomConnected(false));
        }

        public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
        {
            Close();
            this.listener = listener;
            string file = Path.Combine(Relay.Dir("invitations", Me), invitationId);
            string inviter = Relay.Text(file);
            File.Delete(file);
            if (inviter == null || !Join(invitationId, inviter))
            {
                Debug.Log("Play Games: invitation " + invitationId + " is no longer open");
                platform.Later(() => listener.OnRoomConnected(false));
            }
        }

        public void GetAllInvitations(Action<Invitation[]> callback)
        {
            callback(Invitations().ToArray());
        }

        /// <summary>
        /// Reliable and unreliable messages go through the same Relay.Post call, and only the flag
        /// field differs; Play Games may drop or reorder unreliable ones.
        /// </summary>
        public void SendMessageToAll(bool reliable, byte[] data)
        {
            foreach (string member in members)
                if (member != Me)
                    Relay.Post(Relay.Dir("inbox", member), data, "M", roomId, Me, reliable ? "1" : "0");
        }

        public List<Participant> GetConnectedParticipants()
        {
            return members.ConvertAll(m => new Participant(m));
        }

        public Participant GetSelf()
        {
            return new Participant(Me);
        }

        public bool IsRoomConnected()
        {
            return connected;
        }

        public void LeaveRoom()
        {
            if (roomId == null)
                return;
            Close();
            RealTimeMultiplayerListener left = listener;
            platform.Later(() => left.OnLeftRoom());
        }

        internal void Pump(bool beat)
        {
            foreach (KeyValuePair<string[], byte[]> letter in Relay.Take(Relay.Dir("inbox", Me)))
            {
                string[] f = letter.Key;
                if (f[1] != roomId)
                    continue;
                if (f[0] == "J" && !members.Contains(f[2]))
                {
                    File.Delete(Path.Combine(Relay.Dir("rooms"), roomId));
                    members.Add(f[2]);
                    connected = true;
                    Debug.Log("Play Games: " + f[2] + " joined the room");
                    Relay.Run(() => listener.OnRoomSetupProgress(100));
                    Relay.Run(() => listener.OnRoomConnected(true));
                }
                else if (f[0] == "L")
                    PeerLeft(f[2]);
                else if (f[0] == "M" && connected)
                    Relay.Run(() => listener.OnRealTimeMessageReceived(f[3] == "1", f[2], letter.Value));
            }
            if (!beat)
                return;
            Relay.Touch(Path.Combine(Relay.Dir("players"), Me));
            string open = roomId == null ? null : Path.Combine(Relay.Dir("rooms"), roomId);
            if (open != null && File.Exists(open))
            {
                Relay.Touch(open);
                // Two games that both began waiting: the later one joins the earlier one.
                if (invitee == null)
                    foreach (string file in OpenRooms())
                    {
                        string[] room = Room(file);
                        if (room[0] == "quick" && room[1] != Me && string.CompareOrdinal(Path.GetFileName(file), roomId) < 0)
                        {
                            string id = Path.GetFileName(file);
                            File.Delete(open);
                            roomId = null;
                            if (Join(id, room[1]))
                                break;
                            Open("quick");
                            break;
                        }
                    }
            }
            foreach (string member in members.ToArray())
                if (member != Me && !Relay.Alive(Path.Combine(Relay.Dir("players"), member)))
                    PeerLeft(member);
            if (platform.config.invitationDelegate != null)
                foreach (Invitation invitation in Invitations())
                    if (delivered.Add(invitation.InvitationId))
                    {
                        Debug.Log("Play Games: invitation from " + invitation.Inviter.ParticipantId);
                        bool accepted = acceptedBeforeStart.Contains(invitation.InvitationId);
                        Relay.Run(() => platform.config.invitationDelegate(invitation, accepted));
                    }
        }

        void PeerLeft(string member)
        {
            if (!members.Remove(member))
                return;
            Debug.Log("Play Games: " + member + " left the room");
            Relay.Run(() => listener.OnPeersDisconnected(new string[] { member }));
        }

        List<string> OpenRooms()
        {
            List<string> rooms = new List<string>();
            foreach (string file in Directory.GetFiles(Relay.Dir("rooms")))
                if (Relay.Alive(file))
                    rooms.Add(file);
            rooms.Sort(StringComparer.Ordinal);
            return rooms;
        }

        List<Invitation> Invitations()
        {
            List<Invitation> invitations = new List<Invitation>();
            string[] files = Directory.GetFiles(Relay.Dir("invitations", Me));
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string inviter = Relay.Text(file);
                if (inviter != null && Relay.Alive(Path.Combine(Relay.Dir("rooms"), Path.GetFileName(file))))
                    invitations.Add(new Invitation(Path.GetFileName(file), inviter));
            }
            return invitations;
        }

        string[] Room(string file)
        {
            string text = Relay.Text(file);
            return (text ?? "gone\n").Split('\n');
        }

        void Open(string kind)
        {
            members.Clear();
            roomId = DateTime.UtcNow.Ticks.ToString("D19") + "-" + Me;
            members.Add(Me);
            Relay.Write(Path.Combine(Relay.Dir("rooms"), roomId), kind + "\n" + Me);
            platform.Later(() => listener.OnRoomSetupProgress(20));
        }

        // Taking the open room's file is the claim: only one game can move it away.
        bool Join(string id, string owner)
        {
            string file = Path.Combine(Relay.Dir("rooms"), id);
            try
            {
                File.Move(file, file + ".taken");
                File.Delete(file + ".taken");
            }
            catch (IOException)
            {
                return false;
            }
            roomId = id;
            members.Clear();
            members.Add(owner);
            members.Add(Me);
            connected = true;
            Relay.Post(Relay.Dir("inbox", owner), new byte[0], "J", id, Me);
            Debug.Log("Play Games: joined the room of " + owner);
            RealTimeMultiplayerListener joined = listener;
            platform.Later(() => joined.OnRoomSetupProgress(100));
            platform.Later(() => joined.OnRoomConnected(true));
            return true;
        }

        // Leaves the current room without telling this game's listener.
        void Close()
        {
            if (roomId != null)
            {
                foreach (string member in members)
                    if (member != Me)
                        Relay.Post(Relay.Dir("inbox", member), new byte[0], "L", roomId, Me);
                File.Delete(Path.Combine(Relay.Dir("rooms"), roomId));
                if (invitee != null)
                    File.Delete(Path.Combine(Relay.Dir("invitations", invitee), roomId));
            }
            roomId = null;
            invitee = null;
            connected = false;
            members.Clear();
        }
    }
}
