/*
 * Keeps one controller alive across scene loads. It holds the player's money, car look, settings,
 * race stats and achievement progress, loading them from four binary files in the persistent data
 * path and writing them back through the Save methods; on first run it fills in defaults and
 * writes all four files. It starts quick, online and local races by fading out, loading a race
 * scene, laying the road from pooled tiles and spawning an AI or remote opponent car. It then runs
 * the pre-race countdowns and the finish and abandon bookkeeping. Returning to the menu reloads
 * scene 0 and finds its managers again by tag before refreshing UI and ads.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using GooglePlayGames;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; every later copy destroys itself, so other scripts
    /// reach the live controller through this field.
    /// </summary>
    public static GameController instance;
    /// <summary>
    /// Fetched in Assaignments only while scene 0 is active; the playerMoney setter plays the coin
    /// clip through it.
    /// </summary>
    AudioSource aSource;
    public AudioMixer aMixer;
    public AudioClip coins;
    /// <summary>
    /// Polled by CheckForInvitation during its wait of about three seconds; when it is true the
    /// game goes to the offline inbox instead of fading in the menu.
    /// </summary>
    public bool startWithInvitation = false;

    /// <summary>
    /// Number of road tiles laid for a half-length race; buildRoad puts tile i at x = i * 16 for i
    /// from 1 to 31, so the last tile sits at 496, just past the finish line at 250.
    /// </summary>
    private int halfLengthCount = 32;
    /// <summary>
    /// Tile count for a full race: tiles from x = 16 to x = 816, covering the finish line placed at
    /// 500.
    /// </summary>
    private int fullLengthCount = 52;

    public MainMenuController mainMenuControl;
    public AchievementsManager aManager;
    public LeaderBoardManager lManager;
    public DailyRewardManager rewardManager;
    public RewardedAdManager rewardAdManager;
    public UnityPurchaseManager purchaseManager;

    public MenuCar mCar;
    private Transform groundParent;
    private GameObject finishLine;
    public GameObject AIcar;
    public GameObject opponentCarPref;
    public OpponentController opControl;

    /// <summary>
    /// Backing value for playerMoney; RefreshGameData writes it directly, so loading a save plays
    /// no coin sound and does not refresh the money UI.
    /// </summary>
    int _playerMoney;
    /// <summary>
    /// Every assignment clamps negatives to 0, plays the coin clip and refreshes the menu money
    /// display when a menu controller is bound. For example, 3000 - 5000 stores 0, not -2000.
    /// </summary>
    public int playerMoney {
        get { return _playerMoney; }
        set {  
            _playerMoney = value;
            if(_playerMoney<0){
                _playerMoney=0;
            }         
            aSource.PlayOneShot(coins, 1.0f);
            if (mainMenuControl)
            {
                mainMenuControl.RefreshMoneyUI();
            }
        }
    }
    
    //shop buttons
    [System.NonSerialized]
    public int stickerCost = 40000;
    /// <summary>
    /// These prices and the ones below are marked NonSerialized, so Unity does not store them in
    /// the scene or prefab, and the values written here are always the ones used.
    /// </summary>
    [System.NonSerialized]
    public int stickerRemoveCost = 10000;
    [System.NonSerialized]
    public int rimCost = 75000;

    [System.NonSerialized]
    public int normalColorCost = 10000;
    [System.NonSerialized]
    public int customColorCost = 30000;

    //online match
    [System.NonSerialized]
    public int onlineMatchCost = 5000;
    /// <summary>
    /// Paid out by OpponentAbandoned; OnlineRaceCountDown deducts onlineMatchCost when both players
    /// are ready.
    /// </summary>
    [System.NonSerialized]
    public int onlineMatchReward = 15000;

    [System.NonSerialized]
    public int offlineMatchCost = 2500;
    [System.NonSerialized]
    public int offlineMatchReward = 7500;

    [System.NonSerialized]
    public int quickeasyReward = 1000;
    [System.NonSerialized]
    public int quicknormalReward = 3000;
    [System.NonSerialized]
    public int quickhardReward = 5000;

    public Button inGameSoundButton;
    public Color soundOnColor;
    public Color soundOffColor;

    //player infos
    public string playerName;
    /// <summary>
    /// Persisted with the player data; starts at 0 on first run.
    /// </summary>
    public int playerAdShown;
    /// <summary>
    /// Ad flags read by CheckOffersAndAds, storeInitialized and loadMainMenu to decide which ad
    /// types are requested and shown.
    /// </summary>
    public bool hidebanner = false;
    public bool hideInter = false;

    //car colors
    public int playerStickerIndex;
    public int playerRimsIndex;
    /// <summary>
    /// Car colours are saved as Unity's Color.ToString text and parsed back through
    /// ColorStringConverter when loading.
    /// </summary>
    public Color carBodyColor;
    public Color carStickerColor;
    public Color carBreakColor;
    public Color carDiscColor;
    public Color carRimsColor;

    //player car in game
    public GameObject playerOne;

    //other player info in lan &online mode
    public GameObject playerTwo;
    public string otherPlayerId;
    public string otherPlayerName;
    public int otherPlayerStickerIndex;
    public int otherPlayerRimsIndex;
    public Color otherPlayerBodyColor;
    public Color otherPlayerStickerColor;
    public Color otherPlayerBreakColor;
    public Color otherPlayerDiscColor;
    public Color otherPlayerRimsColor;
    /// <summary>
    /// WaitForOtherPlayerInfo polls this flag for up to five seconds before online and local races;
    /// if it is still false, the race is abandoned with a connection message.
    /// </summary>
    public bool otherPlayerInfoFinished = false;

    public bool loadingfinished = false;
    //player stats
    public int quickRaceWins;
    public int quickRaceLosts;
    public int quickRaceDraws;

    public int onlineRaceWins;
    public int onlineRaceLosts;
    public int onlineRaceDraws;

    public int lanRaceWins;
    public int lanRaceLosts;
    public int lanRaceDraws;

    public int quickGamesPlayed;
    public int onlineGamesPlayed;
    public int lanGamesPlayed;

     public int totalmoneyEarned; 
    public int totalmoneySpend;

    public int returningPlayer;
    
    public float bestSpeedHalf;
    public float bestTimeHalf;

    public float bestSpeedFull;
    public float bestTimeFull;
    
    //<Achievement data
    [System.NonSerialized]
    public int[] status;
    /// <summary>
    /// The achievement arrays are not serialized by Unity. Start allocates them (27 entries each
    /// for status, reward and syncronised, 9 for currentProgress, 10 for dailyRewardCollected), and
    /// the load and save methods copy them entry by entry.
    /// </summary>
    [System.NonSerialized]
    public int[] reward;
    [System.NonSerialized]
    public int[] syncronised;
    [System.NonSerialized]
    public int[] currentProgress;
    [System.NonSerialized]
    public int[] dailyRewardCollected;
    [System.NonSerialized]
    public int dailyRewardIndex;
    [System.NonSerialized]
    public int loyalRacerStatus;
    [System.NonSerialized]
    public int loyalRacerIndex;
    [System.NonSerialized]
    public int loyalRacerReward;
    [System.NonSerialized]
    public int moneyMakerStatus;
    [System.NonSerialized]
    public int moneyMakerIndex;
    [System.NonSerialized]
    public int moneyMakerReward;
    [System.NonSerialized]
    public int shoppingmonsterStatus;
    [System.NonSerialized]
    public int shoppingmonsterIndex;
    [System.NonSerialized]
    public int shoppingmonsterReward;
    [System.NonSerialized]
    public int aiCrackerStatus;
    [System.NonSerialized]
    public int aiCrackerIndex;
    [System.NonSerialized]
    public int aiCrackerReward;
    [System.NonSerialized]
    public int kingofHomeStatus;
    [System.NonSerialized]
    public int kingofHomeIndex;
    [System.NonSerialized]
    public int kingofHomeReward;
    [System.NonSerialized]
    public int globalRacerStatus;
    [System.NonSerialized]
    public int globalRacerIndex;
    [System.NonSerialized]
    public int globalRacerReward;
    [System.NonSerialized]
    public int homeRacerStatus;
    [System.NonSerialized]
    public int homeRacerIndex;
    [System.NonSerialized]
    public int homeRacerReward;
    [System.NonSerialized]
    public int loonelyRacerStatus;
    [System.NonSerialized]
    public int loonelyRacerIndex;
    [System.NonSerialized]
    public int loonelyRacerReward;
    [System.NonSerialized]
    public int socialRacerStatus;
    [System.NonSerialized]
    public int socialRacerIndex;
    [System.NonSerialized]
    public int socialRacerReward;
    //Achievement data>
    public int lastReportedWinStat;
    public int lastReportedMoneyStat;

    public int quickRaceMode;
    public int quickRaceDifficulty;
    /// <summary>
    /// Set to 0 by StartQuickRace, 1 by StartOnlineRace and 2 by StartLocalRace.
    /// </summary>
    public int gameMode;
    /// <summary>
    /// 1 means sound on, anything else off; ToggleSound and CheckAudio map it to a mixer level of 5
    /// or -80.
    /// </summary>
    public int sound;

    /// <summary>
    /// On first run, both timestamps get the current DateTime ticks as a decimal string.
    /// </summary>
    public string tempTime;
    public string rewardTempTime;

    /// <summary>
    /// Singleton setup. The first copy is kept across scene loads and binds the menu references. A
    /// copy that arrives later, for example when scene 0 loads again, is destroyed, so only one set
    /// of player data exists.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
            Assaignments();
            Input.multiTouchEnabled = true;
        }
        else if (instance != this)
        {
            Destroy(transform.gameObject);
            return;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The arrays are allocated here, before LoadPlayerData, because both the load path and the
        // first-run defaults write into them by index.
        status = new int[27];
        reward = new int[27];
        syncronised = new int[27];
        currentProgress = new int[9];
        dailyRewardCollected = new int[10];
        LoadPlayerData();
    }

    /// <summary>
    /// Binds the scene-0 managers and the menu car by tag, and does nothing in any other scene. It
    /// has to run again after every return to the menu, because the objects it found went away with
    /// the previous scene.
    /// </summary>
    public void Assaignments()
    {
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            mainMenuControl = GameObject.FindGameObjectWithTag("MainMenuControl").GetComponent<MainMenuController>();
            mCar = GameObject.FindWithTag("MenuCar").GetComponent<MenuCar>();
            aManager = GameObject.FindWithTag("AchievementManager").GetComponent<AchievementsManager>();
            lManager = GameObject.FindWithTag("LeaderBoardManager").GetComponent<LeaderBoardManager>();
            rewardManager = GameObject.FindWithTag("DailyRewardManager").GetComponent<DailyRewardManager>();
            rewardAdManager = GameObject.FindWithTag("RewardedAdManager").GetComponent<RewardedAdManager>();           
            aSource = GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Loads from the four files only when playerData.dat exists. The other three are read if
    /// present; if one is missing, a freshly constructed data object is passed to its Refresh
    /// method instead. Without playerData.dat, every field gets its default and all four files are
    /// written. Both paths then refresh the menu UI, start the daily reward and rewarded-ad checks,
    /// request ads and begin the invitation wait, so scene-0 references must already be bound.
    /// </summary>
    public void LoadPlayerData()
    {
        // Marks the tutorial as pending the first time; the single-player level coroutines start
        // the tutorial while this key is 1.
        if (!PlayerPrefs.HasKey("Tutorial"))
        {
            PlayerPrefs.SetInt("Tutorial", 1);
        }

        PlayerData loadedGameData = new PlayerData();
        SettingsData loadedSettingData = new SettingsData();
        PlayerStatsData loadedPlayerStats = new PlayerStatsData();
        AchievementData loadedAchievementData = new AchievementData();

        if (File.Exists(Application.persistentDataPath + "/playerData.dat"))
        {
            // Each file is read with BinaryFormatter and cast to its data class; the cast needs
            // the stored type to match the one expected.
            FileStream dataFile = new FileStream(Application.persistentDataPath + "/playerData.dat", FileMode.Open);
            BinaryFormatter bFormatter = new BinaryFormatter();
            loadedGameData = ((PlayerData)bFormatter.Deserialize(dataFile));
            dataFile.Close();

            if (File.Exists(Application.persistentDataPath + "/settingsData.dat"))
            {
                dataFile = new FileStream(Application.persistentDataPath + "/settingsData.dat", FileMode.Open);
                bFormatter = new BinaryFormatter();
                loadedSettingData = ((SettingsData)bFormatter.Deserialize(dataFile));
                dataFile.Close();
            }

            if (File.Exists(Application.persistentDataPath + "/playerStatsData.dat"))
            {
                dataFile = new FileStream(Application.persistentDataPath + "/playerStatsData.dat", FileMode.Open);
                bFormatter = new BinaryFormatter();
                loadedPlayerStats = ((PlayerStatsData)bFormatter.Deserialize(dataFile));
                dataFile.Close();
            }
            if (File.Exists(Application.persistentDataPath + "/achievementData.dat"))
            {
                dataFile = new FileStream(Application.persistentDataPath + "/achievementData.dat", FileMode.Open);
                bFormatter = new BinaryFormatter();
                loadedAchievementData = ((AchievementData)bFormatter.Deserialize(dataFile));
                dataFile.Close();
            }

            // Game data is applied first; RefreshGameData also pushes the loaded colours to the
            // menu car.
            RefreshGameData(loadedGameData);
            RefreshSettingsData(loadedSettingData);
            RefreshStatsdata(loadedPlayerStats);
            RefreshAchievementData(loadedAchievementData);
            
        }
        else
        {
            hidebanner = false;
            loadedGameData.hideBanner = hidebanner;
            hideInter = false;
            loadedGameData.hideInter = hideInter;

            // DateTime.Now.Ticks counts 100-nanosecond intervals, so the stored string is a long
            // decimal number.
            tempTime = System.DateTime.Now.Ticks.ToString();
            loadedGameData.tempTime = tempTime;
            rewardTempTime = tempTime;
            loadedGameData.rewardTempTime = rewardTempTime;
            
            dailyRewardIndex = 1;
            loadedGameData.dailyRewardIndex = dailyRewardIndex;
            
            playerAdShown = 0;
            loadedGameData.playerAdShown = playerAdShown;

            // Goes through the setter, so the first run also plays the coin sound and refreshes
            // the money UI.
            playerMoney = 5000;
            loadedGameData.playerMoney = playerMoney;
            
            playerName = string.Empty;
            loadedGameData.playerName = playerName;
            
            carBodyColor = Color.white;
            // Stored as the text from Color.ToString; RefreshGameData later turns it back into a
            // Color with ColorStringConverter.
            loadedGameData.bodyColor = carBodyColor.ToString();

            carStickerColor = Color.black;
            loadedGameData.stickerColor = carStickerColor.ToString();

            carRimsColor = Color.white;
            loadedGameData.rimsColor = carRimsColor.ToString();

            carBreakColor = Color.white;
            loadedGameData.breakColor = carBreakColor.ToString();

            carDiscColor = Color.white;
            loadedGameData.discColor = carDiscColor.ToString();

            playerStickerIndex = 14;
            loadedGameData.customStickerIndex = playerStickerIndex;
            
            playerRimsIndex = 0;
            loadedGameData.rimsIndex = playerRimsIndex;

            // The saved id is always "0", both here and in SavePlayerData.
            loadedGameData.android_Id = "0";
           
            sound = 1;
            loadedSettingData.sound = sound;
            
            quickRaceDifficulty = 0;
            loadedSettingData.quickRaceDifficulty = 0;
            
            quickRaceMode = 0 ;
            loadedSettingData.quickRaceMode = 0;
            
            //player stats
            quickRaceWins = 0;
            loadedPlayerStats.quickRaceWins = quickRaceWins;
            
            quickRaceLosts = 0;
            loadedPlayerStats.quickRaceLosts = quickRaceLosts;
            
            quickRaceDraws = 0;
            loadedPlayerStats.quickRaceDraws = quickRaceDraws;

            onlineRaceWins = 0;
            loadedPlayerStats.onlineRaceWins = onlineRaceWins;

            onlineRaceLosts = 0;
            loadedPlayerStats.onlineRaceLosts = onlineRaceLosts;

            onlineRaceDraws = 0;
            loadedPlayerStats.onlineRaceDraws = onlineRaceDraws;

            lanRaceWins = 0;
            loadedPlayerStats.lanRaceWins = lanRaceWins;

            lanRaceLosts = 0;
            loadedPlayerStats.lanRaceLosts = lanRaceLosts;

            lanRaceDraws = 0 ;
            loadedPlayerStats.lanRaceDraws = lanRaceDraws;

            quickGamesPlayed = 0;
            loadedPlayerStats.quickGamesPlayed = quickGamesPlayed;

            onlineGamesPlayed = 0;
            loadedPlayerStats.onlineGamesPlayed = onlineGamesPlayed;

            lanGamesPlayed = 0;
            loadedPlayerStats.lanGamesPlayed = lanGamesPlayed;

            totalmoneyEarned = 0;
            loadedPlayerStats.totalmoneyEarned = totalmoneyEarned;
            
            totalmoneySpend = 0;
            loadedPlayerStats.totalmoneySpend = totalmoneySpend;
            
            returningPlayer = 0;
            loadedPlayerStats.returningPlayer=returningPlayer;
            
            bestSpeedHalf = 0;
            loadedPlayerStats.bestSpeedHalf = bestSpeedHalf;
            
            bestTimeHalf = 0;
            loadedPlayerStats.bestTimeHalf = bestTimeHalf;
            
            bestSpeedFull = 0;
            loadedPlayerStats.bestSpeedFull = bestSpeedFull;

            bestTimeFull = 0;
            loadedPlayerStats.bestTimeFull = bestTimeFull;

            lastReportedWinStat = 0;
            loadedPlayerStats.lastReportedWinStat = lastReportedWinStat;
            
            lastReportedMoneyStat = 0;
            loadedPlayerStats.lastReportedMoneyStat = lastReportedMoneyStat;

            // One loop clears all arrays. The inner guards stop at 9 for currentProgress and 10
            // for dailyRewardCollected, so a single pass over 27 indices covers the three sizes.
            for (int i = 0; i < 27; i++)
            {
                status[i] = 0;
                loadedAchievementData.status[i] = 0;
                reward[i] = 0;
                loadedAchievementData.reward[i] = 0;
                syncronised[i] = 0;
                loadedAchievementData.syncronised[i] = 0;
                if (i < 9)
                {
                    currentProgress[i] = 0;
                    loadedAchievementData.currentProgress[i] = 0;
                }
                if (i < 10)
                {
                    dailyRewardCollected[i] = 0;
                    loadedGameData.dailyRewardCollected[i] = 0;
                }
            }

            // The first daily reward slot starts at 2 while all others start at 0.
            dailyRewardCollected[0] = 2;
            loadedGameData.dailyRewardCollected[0] = 2;
            
            // All four files are written now, so the next launch takes the load path.
            SavePlayerData();
            SaveSettingsData();
            SaveStatsData();
            SaveAchievementData();
        }

        mainMenuControl.CheckAudio();
        mainMenuControl.RefreshUI();
        rewardManager.CheckDailyReward();
        rewardAdManager.StartCounter();
        CheckOffersAndAds();
        StartCoroutine(CheckForInvitation());
    }

    /// <summary>
    /// Waits for an invitation flag. counter goes 2, 1, 0, -1 with a one-second wait after each
    /// check, so the menu waits about three seconds unless startWithInvitation turns true first.
    /// Without an invitation it fades in the menu and starts the camera music; with one it hands
    /// off to GooglePlayManager.
    /// </summary>
    IEnumerator CheckForInvitation()
    {
        int counter = 2;
        while (counter >= 0 )
        {
            counter--;
            if (startWithInvitation)
            { 
                break;
            }
            yield return new WaitForSeconds(1f);
        }

        if (!startWithInvitation)
        {
            GameObject fader = GameObject.FindGameObjectWithTag("Fader");
            Fader faderScript = fader.GetComponent<Fader>();
            faderScript.StartCoroutine("FadeOut", string.Empty);
            Camera.main.GetComponent<AudioSource>().Play();
        }        
        else
        {
            GooglePlayManager.instance.StartFromOfflineInbox();
        }
    }

    /// <summary>
    /// Lowers the main camera's music by 0.05 per frame until it reaches 0, which is about 20
    /// frames from full volume. loadMainMenu sets the volume back to 1.
    /// </summary>
    IEnumerator fadeOutMusic()
    {
        AudioSource camSource = Camera.main.GetComponent<AudioSource>();
        while (camSource.volume > 0)
        {
            camSource.volume -= 0.05f;
            yield return null;
        }
    }

    /// <summary>
    /// Updates the remove-ads buttons, then requests only the ad types not hidden: both flags false
    /// requests banner and interstitial, one flag true requests the other type, and both true
    /// requests none. It then creates the purchase manager.
    /// </summary>
    public void CheckOffersAndAds()
    {
        mainMenuControl.CheckRemoveBannerButton();
        mainMenuControl.CheckRemoveInterButton();
  
        if (!hidebanner && !hideInter)
        {
            NormalAdManager.instance.reqBanner();
            NormalAdManager.instance.reqInter();
        }
        else if (hideInter && !hidebanner)
        {
            NormalAdManager.instance.reqBanner();
        }
        else if (!hideInter && hidebanner)
        {
            NormalAdManager.instance.reqInter();
        }
        purchaseManager = new UnityPurchaseManager();
    }

    /// <summary>
    /// The add-money button is always enabled; the remove-ads button only while at least one ad
    /// type is still shown.
    /// </summary>
    public void storeInitialized()
    {
      mainMenuControl.EnableAddMoneyButton();
      if (!hideInter || !hidebanner)
      {
         mainMenuControl.EnableRemoveAdsButton();
      }
    }

    /// <summary>
    /// FileMode.Create replaces any existing file, so each save writes a full fresh snapshot of
    /// these three settings.
    /// </summary>
    public void SaveSettingsData()
    {
        BinaryFormatter bFormatter = new BinaryFormatter();
        FileStream dataFile = File.Open(Application.persistentDataPath + "/settingsData.dat", FileMode.Create);

        SettingsData data = new SettingsData();
        data.quickRaceDifficulty = quickRaceDifficulty;
        data.quickRaceMode = quickRaceMode;
        data.sound = sound;
        bFormatter.Serialize(dataFile, data);
        dataFile.Close();
    }

    /// <summary>
    /// Copies the 10 daily reward entries and every player field into a new PlayerData and
    /// overwrites playerData.dat; colours are written in their ToString form.
    /// </summary>
    public void SavePlayerData()
    {
        BinaryFormatter bFormatter = new BinaryFormatter();
        FileStream dataFile = File.Open(Application.persistentDataPath + "/playerData.dat", FileMode.Create);

        PlayerData data = new PlayerData();
        for (int i = 0; i < 10; i++)
        {
            data.dailyRewardCollected[i] = dailyRewardCollected[i];
        }

        data.playerAdShown = playerAdShown;
        data.hideBanner = hidebanner;
        data.hideInter = hideInter;

        data.dailyRewardIndex = dailyRewardIndex;
        data.tempTime = tempTime;
        data.rewardTempTime = rewardTempTime;
        data.playerMoney = playerMoney;
        data.playerName = playerName;

        data.bodyColor = carBodyColor.ToString();
        data.stickerColor = carStickerColor.ToString();

        data.rimsColor = carRimsColor.ToString();
        data.breakColor = carBreakColor.ToString();
        data.discColor = carDiscColor.ToString();

        data.customStickerIndex = playerStickerIndex;

        data.rimsIndex = playerRimsIndex;
        data.android_Id = "0";

        bFormatter.Serialize(dataFile, data);
        dataFile.Close();
    }

    /// <summary>
    /// Writes every stat counter, best time and speed, and the last reported values to
    /// playerStatsData.dat, replacing the old file.
    /// </summary>
    public void SaveStatsData()
    {
        BinaryFormatter bFormatter = new BinaryFormatter();
        FileStream dataFile = File.Open(Application.persistentDataPath + "/playerStatsData.dat", FileMode.Create);

        PlayerStatsData data = new PlayerStatsData();

        data.quickRaceWins = quickRaceWins;
        data.quickRaceLosts = quickRaceLosts;
        data.quickRaceDraws = quickRaceDraws;
        data.onlineRaceWins = onlineRaceWins;
        data.onlineRaceLosts  = onlineRaceLosts;
        data.onlineRaceDraws = onlineRaceDraws;
        data.lanRaceWins = lanRaceWins; 
        data.lanRaceLosts = lanRaceLosts;
        data.lanRaceDraws = lanRaceDraws;
        data.quickGamesPlayed = quickGamesPlayed;
        data.onlineGamesPlayed = onlineGamesPlayed;
        data.lanGamesPlayed = lanGamesPlayed;
        data.totalmoneyEarned = totalmoneyEarned;
        data.totalmoneySpend = totalmoneySpend;
        data.returningPlayer = returningPlayer;
        data.bestSpeedHalf = bestSpeedHalf;
        data.bestTimeHalf = bestTimeHalf;
        data.bestSpeedFull = bestSpeedFull;
        data.bestTimeFull = bestTimeFull;

        data.lastReportedWinStat = lastReportedWinStat ;
        data.lastReportedMoneyStat = lastReportedMoneyStat ;
        
        bFormatter.Serialize(dataFile, data);
        dataFile.Close();
    }

    /// <summary>
    /// Copies all 27 status, reward and syncronised entries and the first 9 progress entries;
    /// dailyRewardCollected is not part of this file but is saved with the player data.
    /// </summary>
    public void SaveAchievementData()
    {
        BinaryFormatter bFormatter = new BinaryFormatter();
        FileStream dataFile = File.Open(Application.persistentDataPath + "/achievementData.dat", FileMode.Create);

        AchievementData data = new AchievementData();

        for (int i = 0; i < 27; i++)
        {
            data.status[i] = status[i];
            data.reward[i] = reward[i];
            data.syncronised[i] = syncronised[i];
            if (i < 9)
            {
                data.currentProgress[i] = currentProgress[i];
            }
        }

        bFormatter.Serialize(dataFile, data);
        dataFile.Close();
    }

    /// <summary>
    /// Applies a loaded PlayerData to the live fields, parses each colour string back to a Color,
    /// and asks the menu car to repaint itself with the new colours.
    /// </summary>
    public void RefreshGameData(PlayerData data)
    {
        _playerMoney = data.playerMoney;
        playerName = data.playerName;

        playerAdShown = data.playerAdShown;

        for (int i = 0; i < 10; i++)
        {
            dailyRewardCollected[i] = data.dailyRewardCollected[i];
        }

        hidebanner = data.hideBanner;
        hideInter = data.hideInter;

        dailyRewardIndex = data.dailyRewardIndex;
        tempTime = data.tempTime;
        rewardTempTime = data.rewardTempTime;

        carBodyColor = ColorStringConverter.instance.StringToColor(data.bodyColor);
        carBreakColor = ColorStringConverter.instance.StringToColor(data.breakColor);
        carDiscColor = ColorStringConverter.instance.StringToColor(data.discColor);
        carRimsColor = ColorStringConverter.instance.StringToColor(data.rimsColor);
        playerRimsIndex = data.rimsIndex;
        carStickerColor = ColorStringConverter.instance.StringToColor(data.stickerColor);
        playerStickerIndex = data.customStickerIndex;

        mCar.AssaignColors();
    }

    /// <summary>
    /// Mirror of SaveAchievementData: 27 entries for the three status arrays and 9 for progress.
    /// </summary>
    public void RefreshAchievementData(AchievementData data)
    {
        for (int i = 0; i < 27; i++)
        {
            status[i] = data.status[i];
            reward[i] = data.reward[i];
            syncronised[i] = data.syncronised[i];
            if (i < 9)
            {
                currentProgress[i] = data.currentProgress[i];
            }
        }
    }

    public void RefreshSettingsData(SettingsData data)
    {
        quickRaceDifficulty = data.quickRaceDifficulty;
        quickRaceMode = data.quickRaceMode;
        sound = data.sound;
    }


    /// <summary>
    /// Copies every stat field from the loaded object with no checks, so a default-constructed
    /// object resets them to its constructor values.
    /// </summary>
    public void RefreshStatsdata(PlayerStatsData data)
    {
        quickRaceWins = data.quickRaceWins ;
        quickRaceLosts = data.quickRaceLosts ;
        quickRaceDraws = data.quickRaceDraws;
        onlineRaceWins = data.onlineRaceWins;
        onlineRaceLosts = data.onlineRaceLosts;
        onlineRaceDraws = data.onlineRaceDraws;
        lanRaceWins = data.lanRaceWins;
        lanRaceLosts = data.lanRaceLosts;
        lanRaceDraws= data.lanRaceDraws;
        quickGamesPlayed = data.quickGamesPlayed;
        onlineGamesPlayed = data.onlineGamesPlayed ;
        lanGamesPlayed = data.lanGamesPlayed;
        totalmoneyEarned = data.totalmoneyEarned;
        totalmoneySpend = data.totalmoneySpend;
        returningPlayer = data.returningPlayer ; 
        bestSpeedHalf = data.bestSpeedHalf;
        bestTimeHalf = data.bestTimeHalf;
        bestSpeedFull = data.bestSpeedFull;
        bestTimeFull = data.bestTimeFull;
        lastReportedWinStat = data.lastReportedWinStat;
        lastReportedMoneyStat = data.lastReportedMoneyStat;
    }

    /// <summary>
    /// quickRaceMode 0 picks the half-length level; every other value picks the full one.
    /// </summary>
    public void StartQuickRace()
    {
        gameMode= 0;
        if (quickRaceMode == 0)//halfgame
        {
            StartCoroutine(halfSingleLevel());
        }
        else //fullgame
        {
            StartCoroutine(fullSingleLevel());
        }
    }

    public void StartOnlineRace()
    {
        gameMode = 1;
        StartCoroutine(onlineLevel());      
    }

    public void StartLocalRace()
    {
        gameMode = 2;
        StartCoroutine(localLevel());
    }

    /// <summary>
    /// Fades to a "Loading..." screen and fades out the music, then loads scene 1 and yields until
    /// it is active before any lookup by tag. It then places the finish at x = 250, lays 32 road
    /// tiles, spawns the AI car and shows the tutorial if pending, before fading back in.
    /// </summary>
    IEnumerator halfSingleLevel()
    {
        GameObject fader = GameObject.FindGameObjectWithTag("Fader");
        Fader faderScript = fader.GetComponent<Fader>();
        yield return faderScript.StartCoroutine("FadeIn", "Loading...");
        yield return StartCoroutine(fadeOutMusic());
        
        SceneManager.LoadScene(1);
        while (SceneManager.GetActiveScene().buildIndex != 1)
        {
            yield return null;
        }

        // The sound button and mixer live in the race scene, so they are found again here and set
        // from the saved sound flag.
        CheckAudio();

        groundParent = GameObject.FindGameObjectWithTag("GroundParent").transform;
        finishLine = GameObject.FindGameObjectWithTag("FinishLine");
        finishLine.transform.position = new Vector3(250, finishLine.transform.position.y, 0);
        buildRoad(halfLengthCount);
        playerTwo = Instantiate(AIcar, AIcar.transform.position, AIcar.transform.rotation);
        AIController AICarControl = playerTwo.GetComponent<AIController>();
        // Difficulty is shifted by one, so settings 0, 1 and 2 become AI levels 1, 2 and 3.
        AICarControl.difficulty = quickRaceDifficulty + 1;
        AICarControl.levelDistance = 250;
        AICarControl.enabled = true;
        playerOne = GameObject.FindGameObjectWithTag("Player");
        // With quickRaceMode 0 on this path, (0 + 1) * 250 gives 250, the same as the AI's
        // distance.
        playerOne.GetComponent<CarController>().levelDistance = (quickRaceMode + 1) * 250;
        
        // The finish line collider is switched on only after both cars exist.
        finishLine.GetComponent<BoxCollider2D>().enabled = true;

       if (PlayerPrefs.GetInt("Tutorial") == 1)
        {
            GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().tutorial = true;
            GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().StartTutorial();
        }

        GameObject faderIngame = GameObject.FindGameObjectWithTag("Fader");
        Fader faderIngameScript = faderIngame.GetComponent<Fader>();
        yield return faderIngameScript.StartCoroutine("FadeOut", string.Empty);
    }

    /// <summary>
    /// Same flow as halfSingleLevel, but with the finish at x = 500, 52 road tiles and an AI
    /// distance of 500.
    /// </summary>
    IEnumerator fullSingleLevel()
    {
        GameObject fader = GameObject.FindGameObjectWithTag("Fader");
        Fader faderScript = fader.GetComponent<Fader>();
        yield return faderScript.StartCoroutine("FadeIn", "Loading...");
        yield return StartCoroutine(fadeOutMusic());
        SceneManager.LoadScene(1);
        while (SceneManager.GetActiveScene().buildIndex != 1)
        {
            yield return null;
        }

        CheckAudio();

        groundParent = GameObject.FindGameObjectWithTag("GroundParent").transform;
        finishLine = GameObject.FindGameObjectWithTag("FinishLine");
        finishLine.transform.position = new Vector3(500, finishLine.transform.position.y, 0);
        buildRoad(fullLengthCount);
        playerTwo = Instantiate(AIcar, AIcar.transform.position, AIcar.transform.rotation);
        AIController AICarControl = playerTwo.GetComponent<AIController>();
        AICarControl.difficulty = quickRaceDifficulty + 1;
        AICarControl.levelDistance = 500;
        AICarControl.enabled = true;
        playerOne = GameObject.FindGameObjectWithTag("Player");
        // With quickRaceMode 1, (1 + 1) * 250 gives 500, matching the AI distance set above.
        playerOne.GetComponent<CarController>().levelDistance = (quickRaceMode + 1) * 250;

        finishLine.GetComponent<BoxCollider2D>().enabled = true;

        if (PlayerPrefs.GetInt("Tutorial") == 1)
        {
            GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().tutorial = true;
            GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().StartTutorial();
        }

        GameObject faderIngame = GameObject.FindGameObjectWithTag("Fader");
        Fader faderIngameScript = faderIngame.GetComponent<Fader>();
        yield return faderIngameScript.StartCoroutine("FadeOut", string.Empty);
    }


    /// <summary>
    /// Polls otherPlayerInfoFinished every half second. timer rises before each check and the loop
    /// exits once it passes 5.0, so it waits at most ten half-second steps, about five seconds;
    /// callers check the flag afterwards to see whether the data arrived.
    /// </summary>
    public IEnumerator WaitForOtherPlayerInfo()
    {
        float timer = 0f;
        while(!otherPlayerInfoFinished)
        {
            timer += 0.5f;
            if (timer > 5.0f)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Waits for the opponent's car data and fades the music in either case. With the data it loads
    /// scene 2, places the finish at 250, lays 32 tiles and spawns the opponent car painted with
    /// the received colours, then links it to the online finish line. Without the data it returns
    /// to the menu with an error message.
    /// </summary>
    IEnumerator onlineLevel()
    {
        yield return StartCoroutine(WaitForOtherPlayerInfo());
        yield return StartCoroutine(fadeOutMusic());
        
        if (otherPlayerInfoFinished)
        {
            SceneManager.LoadScene(2);
            while (SceneManager.GetActiveScene().buildIndex != 2)
            {
                yield return null;
            }

            CheckAudio();

            groundParent = GameObject.FindGameObjectWithTag("GroundParent").transform;
            finishLine = GameObject.FindGameObjectWithTag("FinishLine");
            finishLine.transform.position = new Vector3(250, finishLine.transform.position.y, 0);
            buildRoad(halfLengthCount);
            playerTwo = Instantiate(opponentCarPref, opponentCarPref.transform.position, opponentCarPref.transform.rotation);
            opControl = playerTwo.GetComponent<OpponentController>();
            finishLine.GetComponent<OnlineGameFinishLine>().opc = opControl;
            opControl.body.color = otherPlayerBodyColor;
            opControl.rimsF.color = otherPlayerRimsColor;
            opControl.rimsB.color = otherPlayerRimsColor;
            opControl.breakF.color = otherPlayerBreakColor;
            opControl.breakB.color = otherPlayerBreakColor;
            opControl.discF.color = otherPlayerDiscColor;
            opControl.discB.color = otherPlayerDiscColor;
            opControl.stickerR.color = otherPlayerStickerColor;

            // Index 14 keeps the prefab's own sticker sprite; any other value is used as an index
            // into the sticker sprite list.
            if (otherPlayerStickerIndex != 14)
            {
                opControl.stickerR.sprite = StickerManager.instance.stickerSprites[otherPlayerStickerIndex];
            }

            opControl.enabled = true;
            playerOne = GameObject.FindGameObjectWithTag("Player");
            playerOne.GetComponent<CarController>().levelDistance = 250;

            finishLine.GetComponent<BoxCollider2D>().enabled = true;

            GameObject faderIngame = GameObject.FindGameObjectWithTag("Fader");
            Fader faderIngameScript = faderIngame.GetComponent<Fader>();
            yield return faderIngameScript.StartCoroutine("FadeOut", string.Empty);
        }
        else
        {
            returnMainMenu("Connection Problem...");
        }
    }

    /// <summary>
    /// Local counterpart of onlineLevel: it loads scene 3 and links the opponent car to the
    /// LocalFinishLine component instead of the online one.
    /// </summary>
    IEnumerator localLevel()
    {
         yield return StartCoroutine(WaitForOtherPlayerInfo());
         yield return StartCoroutine(fadeOutMusic());
        
        if (otherPlayerInfoFinished)
        {
            SceneManager.LoadScene(3);
            while (SceneManager.GetActiveScene().buildIndex != 3)
            {
                yield return null;
            }

            CheckAudio();

            groundParent = GameObject.FindGameObjectWithTag("GroundParent").transform;
            finishLine = GameObject.FindGameObjectWithTag("FinishLine");
            finishLine.transform.position = new Vector3(250, finishLine.transform.position.y, 0);
            buildRoad(halfLengthCount);
            playerTwo = Instantiate(opponentCarPref, opponentCarPref.transform.position, opponentCarPref.transform.rotation);
            opControl = playerTwo.GetComponent<OpponentController>();
            finishLine.GetComponent<LocalFinishLine>().opc = opControl;
            opControl.body.color = otherPlayerBodyColor;
            opControl.rimsF.color = otherPlayerRimsColor;
            opControl.rimsB.color = otherPlayerRimsColor;
            opControl.breakF.color = otherPlayerBreakColor;
            opControl.breakB.color = otherPlayerBreakColor;
            opControl.discF.color = otherPlayerDiscColor;
            opControl.discB.color = otherPlayerDiscColor;
            opControl.stickerR.color = otherPlayerStickerColor;
            
            if (otherPlayerStickerIndex != 14)
            {
                opControl.stickerR.sprite = StickerManager.instance.stickerSprites[otherPlayerStickerIndex];
            }

            opControl.enabled = true;
            playerOne = GameObject.FindGameObjectWithTag("Player");
            playerOne.GetComponent<CarController>().levelDistance = 250;

            finishLine.GetComponent<BoxCollider2D>().enabled = true;

            GameObject faderIngame = GameObject.FindGameObjectWithTag("Fader");
            Fader faderIngameScript = faderIngame.GetComponent<Fader>();
            yield return faderIngameScript.StartCoroutine("FadeOut", string.Empty);
        }
        else
        {
            returnMainMenu("Connection Problem...");
        }
    }

    /// <summary>
    /// Forwards the local player's result to the online match manager, which handles sending it.
    /// </summary>
    public void OnlinePlayerFinishRace(float time, float speed)
    {
        OnlineMultiManager.Instance.FinishRace(time,speed);
    }

    public void LocalPlayerFinishRace(float time, float speed)
    {
        NearbyMessageListener.sInstance.FinishRace(time, speed);
    }

    /// <summary>
    /// Records the opponent's result on its car and hides the finish line's back button, then gives
    /// the local player five seconds to finish before counting a loss.
    /// </summary>
    public void OnlineOpponentFinishedRace(float time,float speed)
    {
        playerTwo.GetComponent<OpponentController>().finishtime = time;
        playerTwo.GetComponent<OpponentController>().maxSpeed = speed;
        GameObject.FindWithTag("FinishLine").GetComponent<OnlineGameFinishLine>().backButton.SetActive(false);
        StartCoroutine(AmIFinishedOnlineGame());
    }

    /// <summary>
    /// LAN version of the handler above, using LocalFinishLine and AmIFinishedLanGame.
    /// </summary>
    public void LanOpponentFinishedRace(float time, float speed)
    {
        playerTwo.GetComponent<OpponentController>().finishtime = time;
        playerTwo.GetComponent<OpponentController>().maxSpeed = speed;
        GameObject.FindWithTag("FinishLine").GetComponent<LocalFinishLine>().backButton.SetActive(false);
        StartCoroutine(AmIFinishedLanGame());
    }

    /// <summary>
    /// Quick races start the countdown at once; there is no opponent readiness to wait for and no
    /// entry fee is charged here.
    /// </summary>
    public void StartQuickRaceCountDown()
    {
        QuickRaceCountDown();
    }

    public void StartOnlineRaceCountDown()
    {
        StartCoroutine(OnlineRaceCountDown());
    }

    public void StartLanRaceCountDown()
    {
        StartCoroutine(LanRaceCountDown());
    }

    /// <summary>
    /// Waits in 0.1-second steps until playerFinished is set or timer reaches 5.0, about 50 steps.
    /// If the local car still has not finished, the race counts as a LAN loss and the score table
    /// is shown.
    /// </summary>
    IEnumerator AmIFinishedLanGame()
    {
        float timer = 0f;
        while (!playerOne.GetComponent<CarController>().playerFinished && timer< 5.0f)
        {
            timer += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        
        if (!playerOne.GetComponent<CarController>().playerFinished)
        {
            LocalFinishLine lanFinishLine = GameObject.FindGameObjectWithTag("FinishLine").GetComponent<LocalFinishLine>();
            lanFinishLine.PlayerLostUI();
            
            lanRaceLosts++;
            lanGamesPlayed++;
            returningPlayer++;
            lanFinishLine.scoreTable.SetActive(true);
        }
    }

    /// <summary>
    /// Same five-second wait as the LAN check; on a timeout it also sets the online race state to
    /// Finished before showing the loss.
    /// </summary>
    IEnumerator AmIFinishedOnlineGame()
    {
        float timer = 0f;
        while (!playerOne.GetComponent<CarController>().playerFinished && timer < 5.0f)
        {
            timer += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        if (!playerOne.GetComponent<CarController>().playerFinished)
        {
            OnlineGameFinishLine onlineFinishLine = GameObject.FindGameObjectWithTag("FinishLine").GetComponent<OnlineGameFinishLine>();
            OnlineMultiManager.Instance.mRaceState = OnlineMultiManager.RaceState.Finished;
            onlineFinishLine.PlayerLostUI();
            
            onlineRaceLosts++;
            onlineGamesPlayed++;
            returningPlayer++;
            onlineFinishLine.scoreTable.SetActive(true);
        }
    }

    /// <summary>
    /// Polls the opponent's readyToStart every 0.05 seconds for up to 10 seconds, about 200 checks.
    /// When ready, it charges onlineMatchCost, sets the race state to playing, saves, and hands
    /// both cars to the countdown. Otherwise it aborts the race state and returns to the menu.
    /// </summary>
    IEnumerator OnlineRaceCountDown()
    {
        float waittime = 0f;
        while (!playerTwo.GetComponent<OpponentController>().readyToStart && waittime < 10f)
        {
            waittime += 0.05f;
            yield return new WaitForSeconds(0.05f);
        }

        if (playerTwo.GetComponent<OpponentController>().readyToStart == true)
        {
            Debug.Log("Other Player Is Ready");
            // Goes through the playerMoney setter: with 3000 money the 5000 fee leaves 0, while
            // totalmoneySpend still grows by the full 5000.
            playerMoney -= onlineMatchCost;
            totalmoneySpend += onlineMatchCost;
            OnlineMultiManager.Instance.RaceStatePlaying();
            SavePlayerData();
            SaveStatsData();

            CountDownPrefab countDown = GameObject.FindGameObjectWithTag("CountDown").GetComponent<CountDownPrefab>();
            countDown.playerOne = playerOne;
            countDown.playerTwo = playerTwo;
            countDown.StartCountDown();
        }
        else
        {
            OnlineMultiManager.Instance.RaceStateAborting();
            returnMainMenu("Opponent Left The Game!");
        }
    }

    /// <summary>
    /// LAN version with 0.1-second steps (about 100 checks in 10 seconds). It charges a fixed 1000
    /// and sets the nearby race state to playing after the countdown has been started.
    /// </summary>
    IEnumerator LanRaceCountDown()
    {
        float waittime = 0f;
        while (!playerTwo.GetComponent<OpponentController>().readyToStart && waittime < 10f)
        {
            waittime += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        if (playerTwo.GetComponent<OpponentController>().readyToStart == true)
        {
            playerMoney -= 1000;
            totalmoneySpend += 1000;
            SavePlayerData();
            SaveStatsData();
            CountDownPrefab countDown = GameObject.FindGameObjectWithTag("CountDown").GetComponent<CountDownPrefab>();
            countDown.playerOne = playerOne;
            countDown.playerTwo = playerTwo;
            countDown.StartCountDown();
            NearbyManager.instance.RaceStatePlaying();
        }
        else
        {
            NearbyManager.instance.RaceStateAborting();
            returnMainMenu("Opponent Left The Game!");
        }
    }

    /// <summary>
    /// Hands both cars to the scene's countdown object; playerOne and playerTwo must already be set
    /// by the level coroutine.
    /// </summary>
    public void QuickRaceCountDown()
    {
        CountDownPrefab countDown = GameObject.FindGameObjectWithTag("CountDown").GetComponent<CountDownPrefab>();
        countDown.playerOne = playerOne;
        countDown.playerTwo = playerTwo;
        countDown.StartCountDown();
    }

    /// <summary>
    /// Takes road tiles from the object pool and places tile i at x = i * 16 under the ground
    /// parent, starting at i = 1. length 32 gives 31 tiles from x = 16 to x = 496. The y position
    /// stays whatever the pooled object already had.
    /// </summary>
    public void buildRoad(int length)
    {
 
        for (int i = 1; i < length; i++)
        {
            GameObject obj = ObjectPool.instance.GetObjectForType("Road",false);
            obj.transform.position = new Vector3(i * 16, obj.transform.position.y);
            obj.transform.SetParent(groundParent);
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// StopAllCoroutines cancels every coroutine started on this component, such as pending waits
    /// or countdowns, before the menu load begins.
    /// </summary>
    public void returnMainMenu(string errorMsg)
    {
        StopAllCoroutines();
        StartCoroutine(loadMainMenu(errorMsg));
    }

    /// <summary>
    /// The previous scene index is read before loading scene 0, because afterwards the active scene
    /// is the menu. After the load it leaves an open online room if the race was online, binds the
    /// menu objects again, refreshes UI, rewards, achievements and leaderboards, restores the music
    /// volume and fades in with the message. Only then does it show the banner and interstitial ads
    /// that are not hidden.
    /// </summary>
    IEnumerator loadMainMenu(string msg)
    {
        int prevScene = SceneManager.GetActiveScene().buildIndex;
        GameObject fader = GameObject.FindGameObjectWithTag("Fader");
        Fader faderScript = fader.GetComponent<Fader>();
        yield return faderScript.StartCoroutine("FadeIn", "Loading...");
        
        SceneManager.LoadScene(0);
        while (SceneManager.GetActiveScene().buildIndex != 0)
        {
            yield return null;
        }

        if (prevScene == 2)
        {
            if (GooglePlayGames.PlayGamesPlatform.Instance.RealTime.IsRoomConnected())
            {
                OnlineMultiManager.Instance.LeaveRoom();
                // A race already marked Finished is reset to Idle so the next match starts from a
                // clean state.
                if (OnlineMultiManager.Instance.mRaceState == OnlineMultiManager.RaceState.Finished)
                {
                    OnlineMultiManager.Instance.mRaceState = OnlineMultiManager.RaceState.Idle;
                }
            }
        }

        // Must run before the calls below, since the menu references from the last visit were
        // destroyed with that scene.
        Assaignments();
        GooglePlayManager.instance.OnSceneChanged();
        mainMenuControl.CheckAudio();
        mainMenuControl.RefreshUI();
        mainMenuControl.CheckShopButtons();
        rewardManager.CheckDailyReward();
        mCar.AssaignColors();
        aManager.CheckAchToSave();
        lManager.ReportProgress();
        rewardAdManager.StartCounter();

        #region music
        // fadeOutMusic left the volume at 0 or just below, so it is set back to full before
        // playing.
        Camera.main.GetComponent<AudioSource>().volume = 1f;
        Camera.main.GetComponent<AudioSource>().Play();
        #endregion
        GameObject faderOut = GameObject.FindGameObjectWithTag("Fader");
        Fader faderOutScript = faderOut.GetComponent<Fader>();
        yield return faderOutScript.StartCoroutine("FadeOut", msg);

        if (!hidebanner)
        {
            NormalAdManager.instance.ShowBanner();
        }
        if (!hideInter)
        {
            NormalAdManager.instance.ShowInter();
        }
    }

    public void PlayerAbandonedOnline()
    {
        onlineGamesPlayed++;
        // Leaving counts as a loss.
        onlineRaceLosts++;
        returningPlayer++;
        SaveStatsData();
    }

    public void PlayerAbandonedLocal()
    {
        lanGamesPlayed++;
        // Leaving counts as a loss.
        lanRaceLosts++;
        returningPlayer++;
        SaveStatsData();
    }

    /// <summary>
    /// Counts an online win, pays onlineMatchReward through the money setter, and adds to
    /// achievement progress entries 0, 1, 5 and 8. It saves all three affected files and then
    /// returns to the menu with a message.
    /// </summary>
    public void OpponentAbandoned()
    {
        onlineGamesPlayed++;
        onlineRaceWins++;
        returningPlayer++;
        playerMoney += onlineMatchReward;
        totalmoneyEarned += onlineMatchReward;

        currentProgress[0] = currentProgress[0] + 1;//win 
        currentProgress[1] = currentProgress[1] + onlineMatchReward;//money earned
        currentProgress[5] = currentProgress[5] + 1;
        currentProgress[8] = currentProgress[8] + 1; //online

        SaveStatsData();
        SavePlayerData();
        SaveAchievementData();
        returnMainMenu("Opponent Left The Game");
    }

    /// <summary>
    /// Finds the mixer again in the current scene and flips the sound flag. Off sets the exposed
    /// parameter to -80, the mixer's silence level in decibels, and on sets it to 5. The new
    /// setting is saved at once.
    /// </summary>
    public void ToggleSound()
    {
        aMixer = GameObject.FindWithTag("audioMixerComp").GetComponent<AudioMixerReference>().aMixer;
        
        if (instance.sound == 1)
        {
            instance.sound = 0;
            inGameSoundButton.image.color = soundOffColor;
            aMixer.SetFloat("MyExposedParam", -80f);
          
        }
        else 
        {
            instance.sound = 1;
            inGameSoundButton.image.color = soundOnColor;
            aMixer.SetFloat("MyExposedParam", 5f);
           
        }
        instance.SaveSettingsData();
    }

    /// <summary>
    /// Called after each scene load to bind that scene's mixer and sound button and apply the saved
    /// sound flag, so the button colour and mixer level match.
    /// </summary>
    public void CheckAudio()
    {
        aMixer = GameObject.FindWithTag("audioMixerComp").GetComponent<AudioMixerReference>().aMixer;
        inGameSoundButton = GameObject.FindWithTag("inGameSoundButton").GetComponent<Button>();
        
        if (instance.sound == 1)
        {
            inGameSoundButton.image.color = soundOnColor;
             aMixer.SetFloat("MyExposedParam", 5f);
        }
        else
        {
            inGameSoundButton.image.color = soundOffColor;
            aMixer.SetFloat("MyExposedParam", -80f);
        }
    }

}
