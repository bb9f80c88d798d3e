/*
 * Drives the main menu from UI button handlers. These handlers switch the race, garage, stats and
 * offers panels and move the camera through MainMenuAnimation. They also show the stats held in
 * the shared GameController, and set sound through an AudioMixer parameter. Other handlers run
 * Google Play sign-in before the online menu opens, and enable the money-priced ad-removal
 * buttons. OnEnable fetches the GameController and the MenuCar, and the other handlers rely on
 * that reference. The four stats-area tabs share one scheme: the selected tab's Image gets
 * disabledColor and the others noColor. The achievements and daily-rewards tabs also use the
 * Animator bools HasEvent and HasClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.Collections;
using GooglePlayGames;

public class MainMenuController : MonoBehaviour {
	
	public AudioMixer aMixer;
	
	public AudioSource buttonAudioSource;
	
	public AudioClip coins;
	
	public Animator statsAnim;
	
	public InputField playerNameText;
	public Text playerMoneyText;
	public Text warningText;

	public GameObject warningObject;
	public GameObject quickRaceMenu;
	public GameObject onlineRaceMenu;
	public GameObject localLanMenu;
	public GameObject garageMenu;
	public GameObject raceMenu;

	public Button soundOnOff;
	public Color soundOnColor;
	public Color soundOffColor;	
	
	public Button removeBanner;
	public Button removeInter;
	public Button removeAds;
	public Button addMoney;
	public Button quickRaceEasy;
	public Button quickRaceHard;
	public Button quickRacePro;
	public Button halfLength;
	public Button fullLength;
	public Button incomingButton;
	public Text incomingText;
	public Button achSignInButton;
	public Button leaderSignInButton;
	public Button leaderBoardUI;
	public Button achievementUI;
	public Button onlineButton;
	public Button lanButton;
	public Button cancelButton;
	
	public Color activeColor;
	public Color disabledColor;
	public Color noColor;
	
	public Text quickRaceWins;
	public Text quickRaceLosts;
	public Text quickRaceDraws;
	public Text onlineRaceWins;
	public Text onlineRaceLosts;
	public Text onlineRaceDraws;
	public Text lanRaceWins;
	public Text lanRaceLosts;
	public Text lanRaceDraws;
	public Text totalRaceWins;
	public Text totalRaceLosts;
	public Text totalRaceDraws;
	
	
	public Text bestSpeedHalf;
	public Text bestTimeHalf;
	public Text bestSpeedFull;
	public Text bestTimeFull;
	
	public GameObject statsMenu;
	public GameObject leaderBoardMenu;
	public GameObject achievementsMenu;
	public GameObject dailyRewardsMenu;
	public GameObject statsMenuContent;
	public GameObject leaderBoardMenuContent;
	public GameObject achievementsMenuContent;
	public GameObject dailyRewardsMenuContent;
	public GameObject specialOffersMenu;
	public GameObject disableButtonsObj;
	
	public GameObject popUp;
	public GameObject popUpParent;

	/// <summary>
	/// Set when the quit popup opens, so repeated Back presses don't stack popups.
	/// </summary>
	public bool quiting = false;

	public GameController gc;
	public MenuCar mCar;
	
	void Start () {
		
		

	}
	
	void Update () {
		
		
		// The quiting flag blocks a second quit popup while one is open. QuitGameCancelled clears
		// it, and so does the app's move to the background.
		if(Input.GetKeyUp(KeyCode.Escape) && !quiting){

			buttonAudioSource.Play();
			
			// The Back key leaves the room while searching and offers to quit while idle. In any
			// other race state it only plays the click sound.
			if(OnlineMultiManager.Instance.mRaceState == OnlineMultiManager.RaceState.Searching){
				OnlineMultiManager.Instance.LeaveRoom();
			}else if(OnlineMultiManager.Instance.mRaceState == OnlineMultiManager.RaceState.Idle){
				quiting = true;
				QuitGamePopup();
			}
		}

	}

	public void QuitGamePopup(){

		GameObject popUpObject = Instantiate(popUp,popUpParent.transform.position,popUp.transform.rotation);

		popUpObject.transform.SetParent(popUpParent.transform);
		
		// With the scale reset to one and sizeDelta zero, the popup's RectTransform takes exactly
		// the rectangle its anchors span inside the parent.
		popUpObject.transform.localScale = Vector3.one;
		
		popUpObject.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

		PopUp pop = popUpObject.GetComponent<PopUp>();
		
		pop.Message = "Exit the game ?";
		pop.resetListeners();
		
		pop.yesButtonClicked += QuitGameConfirmed;
		pop.noButtonClicked += QuitGameCancelled;

	}

	void QuitGameConfirmed(){
	
		StartCoroutine(quitApplication());
	
	}

	void QuitGameCancelled(){

		quiting = false;

	}


	IEnumerator quitApplication(){

		GameObject fader = GameObject.FindGameObjectWithTag("Fader");
		
		Fader faderScript = fader.GetComponent<Fader>();
		
		// The fade finishes before the app is moved to the background.
		yield return faderScript.StartCoroutine("FadeIn", "Exiting Game...");

		// On Android, moveTaskToBack sends the current activity's task behind other apps rather
		// than ending the process.
		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call<bool>("moveTaskToBack", true);
		// Back in the app, the Back key may offer to quit again.
		quiting = false;
	}


	/// <summary>
	/// Runs each time the menu is enabled. It fetches the shared GameController and the tagged
	/// MenuCar, and always reopens on the stats tab.
	/// </summary>
	void OnEnable (){

		gc = GameController.instance;

		mCar =  GameObject.FindWithTag("MenuCar").GetComponent<MenuCar>();

		statsMenu.GetComponent<Image>().color = disabledColor;
		statsMenuContent.SetActive(true);
		leaderBoardMenuContent.SetActive(false);
		achievementsMenuContent.SetActive(false);
		dailyRewardsMenuContent.SetActive(false);
	}
	
	/// <summary>
	/// Mode 0 is shown as half length; any other value is shown as full length. The choice is saved
	/// at once.
	/// </summary>
	public void changeQuickRaceMode(int mode){

		gc.quickRaceMode = mode;
		gc.SaveSettingsData();
		RefreshQuickRaceUI();
	}
	public void changeQuickRaceDiff(int difficulty){

		gc.quickRaceDifficulty = difficulty;
		gc.SaveSettingsData();
		RefreshQuickRaceUI();
	}
	
	public void StartQuickRace(){
		
		gc.StartQuickRace();
		
	}
	
	
	public void RefreshQuickRaceUI(){
		
		if(gc.quickRaceMode == 0){
			halfLength.image.color = activeColor;
			fullLength.image.color = disabledColor;
		}else{
			halfLength.image.color = disabledColor;
			fullLength.image.color = activeColor;
		}
		
		// Difficulties 0, 1 and 2 highlight Easy, Hard and Pro. Any other value leaves the three
		// colours as they were.
		switch(gc.quickRaceDifficulty){

			case 0:	
				quickRaceEasy.image.color = activeColor;
				quickRaceHard.image.color = disabledColor;
				quickRacePro.image.color = disabledColor;
			break;
			
			case 1:	
				quickRaceEasy.image.color = disabledColor;
				quickRaceHard.image.color = activeColor;
				quickRacePro.image.color = disabledColor;
			break;
			case 2:
				quickRaceEasy.image.color = disabledColor;
				quickRaceHard.image.color = disabledColor;
				quickRacePro.image.color = activeColor;
			break;			
		}
	}
	
	public void RefreshUI(){
		
		SetPlayerMoneyText();
		SetPlayerNameText();
		RefreshStatsUI();
		
		// The AchievementsManager is looked up by tag on each refresh.
		AchievementsManager am = GameObject.FindGameObjectWithTag("AchievementManager").GetComponent<AchievementsManager>();
		am.CheckAchievementData();

	}

	public void RefreshMoneyUI(){
		SetPlayerMoneyText();
	}
	
	public void RefreshStatsUI(){
		
		quickRaceWins.text = gc.quickRaceWins.ToString();
		quickRaceLosts.text = gc.quickRaceLosts.ToString();
		quickRaceDraws.text = gc.quickRaceDraws.ToString();
		
		onlineRaceWins.text = gc.onlineRaceWins.ToString();
		onlineRaceLosts.text = gc.onlineRaceLosts.ToString();
		onlineRaceDraws.text = gc.onlineRaceDraws.ToString();
		
		lanRaceWins.text = gc.lanRaceWins.ToString();
		lanRaceLosts.text = gc.lanRaceLosts.ToString();
		lanRaceDraws.text = gc.lanRaceDraws.ToString();
		
		// Totals add the three modes. For example, 3 quick, 2 online and 1 LAN wins show 6.
		int totalWins = gc.quickRaceWins + gc.onlineRaceWins + gc.lanRaceWins;
		int totalLosts = gc.quickRaceLosts + gc.onlineRaceLosts + gc.lanRaceLosts;
		int totalDraws = gc.quickRaceDraws + gc.onlineRaceDraws + gc.lanRaceDraws;
		
		totalRaceWins.text = totalWins.ToString();
		totalRaceLosts.text = totalLosts.ToString();
		totalRaceDraws.text = totalDraws.ToString();
		
		// The "0.00" format rounds to two decimals, so 123.456 shows as "123.46".
		bestSpeedHalf.text = "Best Speed : " + gc.bestSpeedHalf.ToString("0.00") + " km/h";
		bestTimeHalf.text = "Best Time : " + gc.bestTimeHalf.ToString("0.00") + " sec";
		
		bestSpeedFull.text = "Best Speed : " + gc.bestSpeedFull.ToString("0.00") + " km/h";
		bestTimeFull.text = "Best Time : " + gc.bestTimeFull.ToString("0.00") + " sec";
		
	}
	
	public void StatsOnOff(){
		
		// A true StatsOut is switched off while the camera moves to the stats view and the race
		// panels close. A false one is switched on, the camera returns to the default view and the
		// stats tab is selected.
		bool statsMenuIsOut = statsAnim.GetBool("StatsOut");
		
		if(statsMenuIsOut){
			
			statsAnim.SetBool("StatsOut",false);
			Camera.main.GetComponent<MainMenuAnimation>().moveToStatsPosition();
			
			quickRaceMenu.SetActive(false);
			localLanMenu.SetActive(false);
			onlineRaceMenu.SetActive(false);
			
		}else{
			
			Camera.main.GetComponent<MainMenuAnimation>().moveToDefaultPosition();
			
			statsAnim.SetBool("StatsOut",true);
			
			StatsMenuClicked();
			
		}
		
	}

	/// <summary>
	/// Forces StatsOut to true without moving the camera, and resets the tabs to Stats.
	/// </summary>
	public void StatsOff(){

		bool statsMenuIsOut = statsAnim.GetBool("StatsOut");

		if(!statsMenuIsOut){
			statsAnim.SetBool("StatsOut",true);
		}

		StatsMenuClicked();

	}
	
	public void SetPlayerNameText(){
		
		string playerName = gc.playerName;
		
		// An empty stored name leaves whatever the input field already shows.
		if(playerName != string.Empty){
			playerNameText.text = playerName;
		}
		
	}
	
	public void SetPlayerName(){
		
		// An empty input is ignored, so a stored name can't be cleared from here.
		if(playerNameText.text != string.Empty){
			
			gc.playerName = playerNameText.text;
			
			gc.SavePlayerData();
			
		}
		
	}
	
	public void SetPlayerMoneyText(){
		
		// "N0" drops decimals and adds group separators by culture, e.g. 1234567 becomes
		// "1,234,567 $".
		playerMoneyText.text = gc.playerMoney.ToString("N0") + " $";
		
	}
	
	public void StatsMenuClicked(){
		
		statsMenu.GetComponent<Image>().color = disabledColor;
		
		leaderBoardMenu.GetComponent<Image>().color = noColor;
		
		// HasClicked is cleared only for tabs with no pending HasEvent, so a tab flagged with an
		// event keeps its animator state when another tab is chosen.
		if(!achievementsMenu.GetComponent<Animator>().GetBool("HasEvent")){
			achievementsMenu.GetComponent<Animator>().SetBool("HasClicked",false);
		}

		if(!dailyRewardsMenu.GetComponent<Animator>().GetBool("HasEvent")){
			dailyRewardsMenu.GetComponent<Animator>().SetBool("HasClicked",false);
		}

		statsMenuContent.SetActive(true);
		leaderBoardMenuContent.SetActive(false);
		achievementsMenuContent.SetActive(false);
		dailyRewardsMenuContent.SetActive(false);
		
	}
	

	public void SpecialOfferButton(){
		
		// Acts as a toggle. Opening the offers moves the camera to the menu view, closes the race
		// panels and resets the stats area; closing them returns the camera to the default view.
		if(!specialOffersMenu.GetComponent<Animator>().GetBool("OffersIn")){
			
			Camera.main.GetComponent<MainMenuAnimation>().moveToMenuPosition();
			
			specialOffersMenu.GetComponent<Animator>().SetBool("OffersIn",true);
			
			quickRaceMenu.SetActive(false);
			onlineRaceMenu.SetActive(false);
			localLanMenu.SetActive(false);
			
			StatsOff();
			
		}else{
			
			specialOffersMenu.GetComponent<Animator>().SetBool("OffersIn",false);
			
			Camera.main.GetComponent<MainMenuAnimation>().moveToDefaultPosition();
		}
		
	}
	
	public void SpecialOfferOff(){
		
		if(specialOffersMenu.GetComponent<Animator>().GetBool("OffersIn")){
			specialOffersMenu.GetComponent<Animator>().SetBool("OffersIn",false);
		}
		
	}
	
	public void LeaderBoardMenuClicked(){
		
		leaderBoardMenu.GetComponent<Image>().color = disabledColor;
		
		if(!achievementsMenu.GetComponent<Animator>().GetBool("HasEvent")){
			achievementsMenu.GetComponent<Animator>().SetBool("HasClicked",false);
		}

		if(!dailyRewardsMenu.GetComponent<Animator>().GetBool("HasEvent")){
			dailyRewardsMenu.GetComponent<Animator>().SetBool("HasClicked",false);
		}
		
		statsMenu.GetComponent<Image>().color = noColor;
		
		statsMenuContent.SetActive(false);
		leaderBoardMenuContent.SetActive(true);
		achievementsMenuContent.SetActive(false);
		dailyRewardsMenuContent.SetActive(false);
		
		// Scores are fetched again on every click of this tab.
		LeaderBoardManager lbManager = GameObject.FindGameObjectWithTag("LeaderBoardManager").GetComponent<LeaderBoardManager>();
		lbManager.GetScores();
		
	}
	
	public void AchievementMenuClicked(){

		achievementsMenu.GetComponent<Animator>().SetBool("HasEvent",false);
		achievementsMenu.GetComponent<Animator>().SetBool("HasClicked",true);
		
		leaderBoardMenu.GetComponent<Image>().color = noColor;
		statsMenu.GetComponent<Image>().color = noColor;

		if(!dailyRewardsMenu.GetComponent<Animator>().GetBool("HasEvent")){
			dailyRewardsMenu.GetComponent<Animator>().SetBool("HasClicked",false);
		}
		
		statsMenuContent.SetActive(false);
		leaderBoardMenuContent.SetActive(false);
		achievementsMenuContent.SetActive(true);
		dailyRewardsMenuContent.SetActive(false);
		
		AchievementsManager am = GameObject.FindGameObjectWithTag("AchievementManager").GetComponent<AchievementsManager>();
		// Started on the AchievementsManager, so the coroutine belongs to that object rather than
		// to this menu.
		am.StartCoroutine("OpenAchievementMenu");
		
	}
	
	public void DailyRewardsClicked(){
		
		dailyRewardsMenu.GetComponent<Animator>().SetBool("HasEvent",false);
		dailyRewardsMenu.GetComponent<Animator>().SetBool("HasClicked",true);
		
		leaderBoardMenu.GetComponent<Image>().color = noColor;
		statsMenu.GetComponent<Image>().color = noColor;

		if(!achievementsMenu.GetComponent<Animator>().GetBool("HasEvent")){
			achievementsMenu.GetComponent<Animator>().SetBool("HasClicked",false);
		}
		
		statsMenuContent.SetActive(false);
		leaderBoardMenuContent.SetActive(false);
		achievementsMenuContent.SetActive(false);
		dailyRewardsMenuContent.SetActive(true);

	}
	
	public void OpenLeaderBoardUI(){

		PlayGamesPlatform.Instance.ShowLeaderboardUI();
		
	}
	
	public void OpenAchievementsUI(){
		
		PlayGamesPlatform.Instance.ShowAchievementsUI();
		
	}
	
	public void OpenQuickRaceMenu(){
		
		RefreshQuickRaceUI();
		
		quickRaceMenu.SetActive(true);
		onlineRaceMenu.SetActive(false);
		localLanMenu.SetActive(false);
		garageMenu.SetActive(false);
		SpecialOfferOff();
		StatsOff();
		
	}
	
	public void OpenOnlineRaceMenu(){

		quickRaceMenu.SetActive(false);
		onlineRaceMenu.SetActive(true);
		localLanMenu.SetActive(false);
		garageMenu.SetActive(false);
		SpecialOfferOff();
		StatsOff();
		
	}
	
	public void OpenLocalLanMenu(){

		NearbyManager.instance.InitializeNearby();

		quickRaceMenu.SetActive(false);
		onlineRaceMenu.SetActive(false);
		localLanMenu.SetActive(true);
		garageMenu.SetActive(false);
		SpecialOfferOff();
		StatsOff();

	}
	
	public void OpenGarageMenu(){
		
		quickRaceMenu.SetActive(false);
		onlineRaceMenu.SetActive(false);
		localLanMenu.SetActive(false);
		garageMenu.SetActive(true);
		raceMenu.SetActive(false);
		SpecialOfferOff();
		StatsOff();
		
	}
	
	public void DisplayWarning(string msg){
		
		// Only the scene at build index 0 shows warnings. The text is always replaced, but an
		// empty message doesn't activate the warning object; it only replays the blink.
		if(SceneManager.GetActiveScene().buildIndex == 0){ // load only under main menu
			
			warningText.text = msg;
			
			if(!string.Equals(msg,string.Empty)){
				warningObject.SetActive(true);
			}
			
			warningText.gameObject.GetComponent<Animator>().Play("WarningBlinkAnim");
			
		}
		
	}
	
	public void InComingInvitation(){
		
		if(GooglePlayManager.instance.mIncomingInvitation != null){
			
			// Only one incoming invitation is held, so the count is written as 1 or 0 with
			// rich-text tags.
			incomingButton.GetComponentInChildren<Text>().text = "Pending Invitations (<color=red>1</color>)";
			incomingText.enabled = true;
			
		}else{
			
			incomingButton.GetComponentInChildren<Text>().text = "Pending Invitations (<b>0</b>)";
			incomingText.enabled = false;
			
		}
		
	}

	public void PlayGamesAuthorised(){

		if(GooglePlayManager.instance.mAuthentiated){

			leaderBoardUI.interactable = true;
			achievementUI.interactable = true;

		}

	}

	public void DisableAllButtons(){

		disableButtonsObj.SetActive(true);

	}

	public void EnableAllButtons(){
		
		disableButtonsObj.SetActive(false);
		
	}

	public void CancelButtonOn(){

		cancelButton.gameObject.SetActive(false);

	}

	public void CancelButtonOff(){

		cancelButton.gameObject.SetActive(true);

	}

	public void OpenOnlineMenu(){

		PlayGamesPlatform pgp = PlayGamesPlatform.Instance;
		GooglePlayManager gPManager = GooglePlayManager.instance;

		// Buttons stay blocked during sign-in. The callback re-enables them after either success
		// or failure, and the signed-in path re-enables them at once.
		DisableAllButtons();
	 	
		if(!gPManager.mAuthentiated){

			gPManager.mAuthenticating = true;

			pgp.Authenticate((bool success) =>{

				// This runs when sign-in completes, so mAuthenticating is cleared before the
				// result is checked.
				gPManager.mAuthenticating = false;

				if(success){

					gPManager.mAuthentiated = true;
					
					Debug.Log("Login successful!");
					
					OpenOnlineRaceMenu();
					InComingInvitation();
					
				}else{

					DisplayWarning("Not Logged In");
					Debug.LogWarning("Failed to sign in with Google Play Games.");
					
				}
				
				EnableAllButtons();

				
			});

		}else{
			
			OpenOnlineRaceMenu();
			InComingInvitation();
			EnableAllButtons();
			
		}

	}
    
	public void CheckRemoveBannerButton(){
		
		// The banner button is usable only with at least 500000 money and the banner not yet
		// removed. For example, 600000 money enables it, while the interstitial button, which
		// needs 1000000, stays off.
		if(gc.playerMoney >= 500000 && !gc.hidebanner){
			removeBanner.interactable = true;
		}else{
			removeBanner.interactable = false;
		}
		
	}

	public void CheckRemoveInterButton(){

		if(gc.playerMoney >= 1000000 && !gc.hideInter){
			removeInter.interactable = true;
		}else{
			removeInter.interactable = false;
		}

	}

	public void EnableRemoveAdsButton(){

		removeAds.interactable = true;

	}
	
	public void EnableAddMoneyButton(){
		
		addMoney.interactable = true;
		
	}

	public void CheckShopButtons(){

		// Shop buttons are only updated once the purchase store reports it is initialised; a new
		// menu's buttons are enabled again as the store's first report did. Until then they keep
		// their current state.
		if(gc.purchaseManager.isInitializedStore){
			gc.storeInitialized();
			CheckRemoveInterButton();
			CheckRemoveBannerButton();
			
			// Once both removals are bought, the ad-removal purchase button is switched off.
			if(gc.hidebanner && gc.hideInter){
				removeAds.interactable = false;
			}
		}

	}
	
	public void PurchaseRemoveAds(){

		GameController.instance.purchaseManager.BuyNonConsumable();

	}
	
	public void PurchaseMoney(){
		
		GameController.instance.purchaseManager.BuyConsumable();

	}
	
	public void RemoveBannerButton(){
		
		// The banner exists only while it was not removed already.
		if(!gc.hidebanner){
			NormalAdManager.instance.HideBanner();
		}
		// The price is taken off and saved. Both buttons are then checked again because the
		// balance changed.
		gc.hidebanner = true;
		gc.playerMoney -= 500000;
		gc.SavePlayerData();
		CheckRemoveBannerButton();
		CheckRemoveInterButton();
		
	}
	
	public void RemoveInterButton(){

		// Costs 1000000. Both buttons are rechecked so the banner button also reflects the new
		// balance.
		gc.hideInter = true;
		gc.playerMoney -= 1000000;
		gc.SavePlayerData();
		CheckRemoveBannerButton();
		CheckRemoveInterButton();
		
	}
	

	
	public void FindOnlineOpponent(){
		
		GooglePlayManager.instance.FindOpponent();
		
	}
	
	public void OpenInviteMenu(){
		
		GooglePlayManager.instance.OpenInviteMenu();
		
	}
	
	public void OpenPendingInviMenu(){
		
		GooglePlayManager.instance.OpenPendingInvitations();
		
	}
	
	public void FindOfflineGame(){
		
		NearbyManager.instance.FindAGame();
		
	}
	
	public void HostOfflineGame(){
		
		NearbyManager.instance.HostAGame();
		
	}
	
	public void ToggleSound(){
		
		// Only a value of 1 counts as on. Any other value is switched to on by this toggle, and
		// the new setting is saved.
		if(GameController.instance.sound == 1){
			
			GameController.instance.sound = 0;
			
			soundOnOff.image.color = soundOffColor;
			aMixer.SetFloat("MyExposedParam", -80);
			
		}else{
			
			GameController.instance.sound = 1;
			
			soundOnOff.image.color = soundOnColor;
			aMixer.SetFloat("MyExposedParam", 5);
			
		}
		
		GameController.instance.SaveSettingsData();
		
	}
	
	/// <summary>
	/// Applies the stored sound setting to the button colour and mixer without saving, treating any
	/// value but 1 as off.
	/// </summary>
	public void CheckAudio(){
		
		if(GameController.instance.sound == 1){ // on
			
			soundOnOff.image.color = soundOnColor;
			aMixer.SetFloat("MyExposedParam", 5);
			
		}else{ // off
			
			soundOnOff.image.color = soundOffColor;
			aMixer.SetFloat("MyExposedParam", -80);
			
		}
		
	}
	
}
