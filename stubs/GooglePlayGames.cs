// Stand-in for Google Play Games (PlayGamesPlatform, BasicApi): sign-in by PLAY_GAMES_PLAYER; scores, achievements,
// rooms and Nearby traffic kept as plain files in the folder PLAY_GAMES_RELAY, pumped on the main thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.Nearby;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform sInstance;

        internal string player;
        internal PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
        readonly PlayGamesRelayPump pump;
        readonly RealTimeMultiplayerClient realTime;
        readonly NearbyConnectionClient nearby;
        readonly Queue<Action> pending = new Queue<Action>();
        DateTime nextBeat;

        // A fresh platform when the engine has destroyed the pump's object (a reset), as after a new start.
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (sInstance == null || sInstance.pump == null)
                    sInstance = new PlayGamesPlatform();
                return sInstance;
            }
        }

        public static NearbyConnectionClient Nearby { get { return Instance.nearby; } }

        PlayGamesPlatform()
        {
            string root = Environment.GetEnvironmentVariable("PLAY_GAMES_RELAY");
            Relay.root = string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "play-games-relay") : root;
            GameObject go = new GameObject("PlayGamesRelay");
            UnityEngine.Object.DontDestroyOnLoad(go);
            pump = go.AddComponent<PlayGamesRelayPump>();
            pump.platform = this;
            realTime = new RealTimeMultiplayerClient(this);
            nearby = new NearbyConnectionClient(this);
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance.config = configuration;
        }

        /// <summary>
        /// Only logs; the library's Activate makes this platform Social.Active, which this stub
        /// never does.
        /// </summary>
        public static void Activate()
        {
            Debug.Log("Play Games: platform activated");
        }

        public static void InitializeNearby(Action<NearbyConnectionClient> callback)
        {
            // The callback runs at once, inside the call, in this stub.
            callback(Nearby);
        }

        public RealTimeMultiplayerClient RealTime { get { return realTime; } }

        public void Authenticate(Action<bool> callback)
        {
            Authenticate(callback, false);
        }

        /// <summary>
        /// No sign-in screen in this stub: silent is ignored, the player is whoever
        /// PLAY_GAMES_PLAYER names, and the callback runs before Authenticate returns instead of
        /// arriving later as in the library.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            string name = Environment.GetEnvironmentVariable("PLAY_GAMES_PLAYER");
            if (string.IsNullOrEmpty(name))
            {
                Debug.Log("Play Games: sign-in failed (PLAY_GAMES_PLAYER is empty)");
                callback(false);
                return;
            }
            if (player == null)
            {
                player = name;
                Relay.Take(Relay.Dir("inbox", player));
                realTime.SignedIn();
            }
            Debug.Log("Play Games: signed in as " + player);
            callback(true);
        }

        public string GetUserId()
        {
            return player ?? string.Empty;
        }

        /// <summary>
        /// The callback runs at once here; the library answers later.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (player == null) { callback(false); return; }
            string file = Path.Combine(Relay.Dir("scores", board), player);
            if (score > Relay.Read(file))
                Relay.Write(file, score.ToString(CultureInfo.InvariantCulture));
            Debug.Log("Play Games: score " + score + " reported to " + board);
            callback(true);
        }

        public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            List<PlayGamesScore> all = new List<PlayGamesScore>();
            if (player != null)
                foreach (string file in Directory.GetFiles(Relay.Dir("scores", board)))
                    all.Add(new PlayGamesScore(Path.GetFileName(file), (long)Relay.Read(file)));
            all.Sort((a, b) => a.value != b.value ? b.value.CompareTo(a.value) : string.CompareOrdinal(a.userID, b.userID));
            for (int i = 0; i < all.Count; i++)
                all[i].rank = i + 1;
            int first = 0, end = Math.Min(rowCount, all.Count);
            if (start == LeaderboardStart.PlayerCentered)
            {
                // Rows centred on the player, fewer at either end of the board; a player without a
                // score has no rows around it.
                int me = all.FindIndex(s => s.userID == player);
                if (me < 0)
                    all.Clear();
                first = Math.Max(0, me - rowCount / 2);
                end = Math.Min(all.Count, me - rowCount / 2 + rowCount);
            }
            callback(new LeaderboardScoreData(player != null, all.GetRange(first, end - first).ToArray()));
        }

        /// <summary>
        /// Each profile's userName is just the id passed in, not the display name the library would
        /// load.
        /// </summary>
        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            callback(Array.ConvertAll(userIds, id => (IUserProfile)new PlayGamesUserProfile(id)));
        }

        public Achievement GetAchievement(string id)
        {
            return new Achievement(player != null && Relay.Read(Path.Combine(Relay.Dir("achievements", player), id)) >= 100);
        }

        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            if (player == null) { callback(false); return; }
            string file = Path.Combine(Relay.Dir("achievements", player), id);
            if (progress > Relay.Read(file))
                Relay.Write(file, progress.ToString(CultureInfo.InvariantCulture));
            Debug.Log("Play Games: achievement " + id + " at " + progress + "%");
            callback(true);
        }

        /// <summary>
        /// Writes the achievements to the log instead of opening the Play Games achievements
        /// screen.
        /// </summary>
        public void ShowAchievementsUI()
        {
            StringBuilder sb = new StringBuilder("Play Games achievements of " + GetUserId() + ":");
            if (player != null)
                foreach (string file in Directory.GetFiles(Relay.Dir("achievements", player)))
                    sb.Append("\n  " + Path.GetFileName(file) + " " + Relay.Read(file) + "%");
            Debug.Log(sb.ToString());
        }

        /// <summary>
        /// Logs the top ten of each board instead of opening the Play Games leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            StringBuilder sb = new StringBuilder("Play Games leaderboards:");
            foreach (string board in Directory.GetDirectories(Relay.Dir("scores")))
                LoadScores(Path.GetFileName(board), LeaderboardStart.TopScores, 10, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, data =>
                {
                    sb.Append("\n  " + Path.GetFileName(board) + ":");
                    foreach (PlayGamesScore s in data.Scores)
                        sb.Append(" " + s.rank + ". " + s.userID + " " + s.value + ";");
                });
            Debug.Log(sb.ToString());
        }

        // Callbacks of calls made now run on the next pump, as answers from the service would.
        internal void Later(Action action)
        {
            pending.Enqueue(action);
        }

        internal void Pump()
        {
            bool beat = DateTime.UtcNow >= nextBeat;
            if (beat)
                nextBeat = DateTime.UtcNow.AddSeconds(1);
            if (player != null)
                realTime.Pump(beat);
            nearby.Pump(beat);
            while (pending.Count > 0)
                Relay.Run(pending.Dequeue());
        }
    }

    public class PlayGamesRelayPump : MonoBehaviour
    {
        internal PlayGamesPlatform platform;

        void Update()
        {
            if (platform != null)
                Relay.Run(platform.Pump);
        }
    }

    public class PlayGamesScore : IComparable<PlayGamesScore>
    {
        public string userID { get; private set; }
        public long value { get; private set; }
        public int rank { get; internal set; }

        internal PlayGamesScore(string userID, long value)
        {
            this.userID = userID;
            this.value = value;
        }

        public int CompareTo(PlayGamesScore other)
        {
            return rank.CompareTo(other.rank);
        }
    }

    class PlayGamesUserProfile : IUserProfile
    {
        public string userName { get; private set; }

        public PlayGamesUserProfile(string name)
        {
            userName = name;
        }
    }

    // The folder: one file a record, one file a message (written aside, then moved in, so readers see whole files).
    static class Relay
    {
        internal static string root;
        internal const double AliveSeconds = 5;
        static long sequence;

        internal static string Dir(params string[] names)
        {
            string dir = Path.Combine(root, Path.Combine(names));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static void Write(string file, string text)
        {
            string tmp = Path.Combine(Dir("tmp"), Guid.NewGuid().ToString("N"));
            File.WriteAllText(tmp, text);
            File.Move(tmp, file, true);
        }

        internal static double Read(string file)
        {
            double v;
            return double.TryParse(Text(file), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : -1;
        }

        // The text of a record, or null when it is gone (another game may remove it at any time).
        internal static string Text(string file)
        {
            try { return File.ReadAllText(file); }
            catch (IOException) { return null; }
        }

        internal static void Post(string dir, byte[] payload, params string[] fields)
        {
            byte[] head = Encoding.UTF8.GetBytes(string.Join("\t", fields) + "\n");
            byte[] all = new byte[head.Length + payload.Length];
            head.CopyTo(all, 0);
            payload.CopyTo(all, head.Length);
            string tmp = Path.Combine(Dir("tmp"), Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(tmp, all);
            File.Move(tmp, Path.Combine(dir, DateTime.UtcNow.Ticks.ToString("D19") + "-" + (++sequence).ToString("D9") + "-" + Environment.ProcessId));
        }

        // Messages in the order they were posted, removed from the folder.
        internal static List<KeyValuePair<string[], byte[]>> Take(string dir)
        {
            List<KeyValuePair<string[], byte[]>> letters = new List<KeyValuePair<string[], byte[]>>();
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                byte[] all = File.ReadAllBytes(file);
                File.Delete(file);
                int nl = Array.IndexOf(all, (byte)'\n');
                byte[] payload = new byte[all.Length - nl - 1];
                Array.Copy(all, nl + 1, payload, 0, payload.Length);
                letters.Add(new KeyValuePair<string[], byte[]>(Encoding.UTF8.GetString(all, 0, nl).Split('\t'), payload));
            }
            return letters;
        }

        // A record stays alive while its owner touches it; a game that stopped leaves a stale one.
        internal static bool Alive(string file)
        {
            return File.Exists(file) && (DateTime.UtcNow - File.GetLastWriteTimeUtc(file)).TotalSeconds < AliveSeconds;
        }

        internal static void Touch(string file)
        {
            if (File.Exists(file))
                File.SetLastWriteTimeUtc(file, DateTime.UtcNow);
            else
                Write(file, string.Empty);
        }

        // Like Unity, an exception in one callback is logged and the others still run.
        internal static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public class PlayGamesClientConfiguration
    {
        internal InvitationReceivedDelegate invitationDelegate;

        public class Builder
        {
            readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                config.invitationDelegate = invitationDelegate;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return config;
            }
        }
    }

    public enum LeaderboardStart { TopScores, PlayerCentered }
    public enum LeaderboardCollection { Public }
    public enum LeaderboardTimeSpan { AllTime }
    public enum ResponseStatus { Success }

    public class LeaderboardScoreData
    {
        public bool Valid { get; private set; }
        public PlayGamesScore[] Scores { get; private set; }

        internal LeaderboardScoreData(bool valid, PlayGamesScore[] scores)
        {
            Valid = valid;
            Scores = scores;
        }
    }

    public class Achievement
    {
        public bool IsUnlocked { get; private set; }

        internal Achievement(bool unlocked)
        {
            IsUnlocked = unlocked;
        }
    }
}
