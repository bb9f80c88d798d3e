/*
 * Tracks 27 achievements as nine categories of three tiers, where index = category * 3 + tier. The
 * unlock, reward and sync flags live in GameController arrays of that size. CheckLocalProgress
 * copies nine player statistics into currentProgress, one slot per category. The check methods
 * compare those slots with achievementTargets to unlock tiers in order and raise the menu
 * animations. OpenAchievementMenu rebuilds the list behind a loader, and PopulateAchievementMenu
 * creates the rows and reports claimed tiers to Google Play Games. gc and mc are filled in
 * OnEnable, which the other methods rely on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

/*
 * This class manages the player achievements manager. It loads the achievement item prefabs, unlocks the achievements when a player reach a target, 
 * activates menu animations when new achievements are unlocked, also manages the unlocked achievements rewards and syncronisation
 */

public class AchievementsManager : MonoBehaviour {

	//	The menu animators.
	public Animator optionsMenuAnim;
	public Animator achievementMenuAnim;

	//	The achievement item GameObject parent, the loader GameObject parent ( Loader object shows while populating the achievement item prefabs )
	public GameObject achParent;
	public GameObject loaderParent;

	//	The achievement item prefab and the achievement item Loader prefab
	public GameObject achPrefab;
	public GameObject loaderPrefab;

	//	The achievement item Stars
	public Sprite[] starsprites;

	//	A reference to the game controller
	GameController gc;
	//A reference to the main menu controller
	MainMenuController mc;

	//  The achievement rewards and targets
	private int[] achievementRewards = new int[] { 5000, 20000, 50000, 5000, 20000, 100000, 5000,
		50000, 250000, 5000, 10000, 25000, 5000, 10000, 25000, 5000, 25000, 50000, 5000, 10000, 25000, 
		5000, 10000, 25000, 5000, 10000, 25000};
	/// <summary>
	/// Targets line up with achievementRewards by index. Indices 3, 4 and 5 are the money-earned
	/// tiers at 25000, 250000 and 2500000, paying 5000, 20000 and 100000. Within every category the
	/// targets rise from tier to tier.
	/// </summary>
	private int[] achievementTargets = new int[] { 10, 50, 500, 25000, 250000, 2500000, 50000, 
		500000, 2500000, 5, 25, 250, 5, 25, 100, 5, 25, 100, 10, 50, 200, 20, 100, 500, 10, 50, 200};

	//	The titles and description of the achievements
	public string[] achievementTitles = new string[] { "LOYAL RACER", "MONEY MAKER", "SHOPPING MASTER",
		"AI CRACKER", "KING OF THE HOME", "GLOBAL RACER", "HOME RACER",
		"LONELY RACER", "SOCIAL RACER"};

	/// <summary>
	/// Titles and descriptions have one entry per category and are indexed by categoryIndex, not by
	/// achievement index, in the same order as the currentProgress slots.
	/// </summary>
	public string[] achievementDescriptions = new string[] { "play any type of races", "earn money", "spend money",
		"win quickraces", "win local multiplayer races", "win multiplayer online races", "play local races",
		"play quickraces", "play online races"};

	//	The Google play achievement mapping references.
	private string[] achs = new string[27];

	// Gets all references on enable
	void OnEnable () {
		gc = GameController.instance;
		mc = GameObject.FindWithTag ("MainMenuControl").GetComponent<MainMenuController> ();
	}

	//	It saves the local progress of the player
	public void SaveLocalProgress () {
		// Does the same copy as CheckLocalProgress and then saves. The slot order decides which
		// statistic each category is measured by.
		gc.currentProgress [0] = gc.returningPlayer;
		gc.currentProgress [1] = gc.totalmoneyEarned;
		gc.currentProgress [2] = gc.totalmoneySpend;
		gc.currentProgress [3] = gc.quickRaceWins;
		gc.currentProgress [4] = gc.lanRaceWins;
		gc.currentProgress [5] = gc.onlineRaceWins;
		gc.currentProgress [6] = gc.lanGamesPlayed;
		gc.currentProgress [7] = gc.quickGamesPlayed;
		gc.currentProgress [8] = gc.onlineGamesPlayed;
		gc.SaveAchievementData ();
	}
	//	It checks for the Local progress value
	public void CheckLocalProgress () {
		gc.currentProgress [0] = gc.returningPlayer;
		gc.currentProgress [1] = gc.totalmoneyEarned;
		gc.currentProgress [2] = gc.totalmoneySpend;
		gc.currentProgress [3] = gc.quickRaceWins;
		gc.currentProgress [4] = gc.lanRaceWins;
		gc.currentProgress [5] = gc.onlineRaceWins;
		gc.currentProgress [6] = gc.lanGamesPlayed;
		gc.currentProgress [7] = gc.quickGamesPlayed;
		gc.currentProgress [8] = gc.onlineGamesPlayed;
	}

	/*
	 * This method checks the achievement data and the current player progress, so if the statistics reach the achievement target, the achievement is unlocked.
	 * It also triggers the achievement animation on the menu if at least one achievement was newly unlocked to let the player know about it.
	*/
	public void CheckAchToSave () {
		// Refreshes the slots first so the comparisons use the current statistics.
		CheckLocalProgress ();
		bool achievementToSave = false;
		int categoryIndex = -1;
		// i steps through the first tier of each category, and categoryIndex is that category's
		// progress slot.
		for (int i = 0; i < 27; i += 3) {
			categoryIndex++;
			for (int j = 0; j < 3; j++) {
				// A tier unlocks only when progress reaches its target and the tier is still
				// locked. For tiers 1 and 2, the previous tier must also be unlocked and claimed.
				// A tier unlocked in this pass still has reward 0, so it cannot unlock the next
				// tier in the same pass. With 300000 money earned and nothing unlocked, tier 0
				// unlocks now, and tier 1 waits until tier 0 is claimed and this runs again.
				if (gc.currentProgress [categoryIndex] >= achievementTargets [j + i]) {
					if (gc.currentProgress [categoryIndex] >= achievementTargets [j + i]) {
						if (gc.status [j + i] == 0) {
							if (j > 0) {
								if (gc.status [j + i - 1] == 1 && gc.reward [j + i - 1] == 1) {
									gc.status [j + i] = 1;
									achievementToSave = true;
								}
							} else {
								gc.status [j + i] = 1;
								achievementToSave = true;
							}
						}
					}

				}				
			}
		}
		// Saves and raises both menu animations only when some tier changed, and tints the
		// achievements menu button with mc.disabledColor.
		if (achievementToSave) {
            gc.SaveAchievementData();
            optionsMenuAnim.SetBool("HasEvent", true);
			achievementMenuAnim.SetBool("HasEvent", true);
			mc.achievementsMenu.GetComponent<Image> ().color = mc.disabledColor;
		}		
	}

	//	Check the achievement data to get the achievements status
	public void CheckAchievementData () {
		// Runs the same unlock pass as CheckAchToSave but does not save, so statuses set here stay
		// in memory until a later save.
		CheckLocalProgress ();
		bool achievementToSave = false;
		bool syncStatus = false;
		int categoryIndex = -1;
		for (int i = 0; i < 27; i += 3) {
			categoryIndex++;
			for (int j = 0; j < 3; j++) {
				if (gc.currentProgress [categoryIndex] >= achievementTargets [j + i]) {
					if (gc.currentProgress [categoryIndex] >= achievementTargets [j + i]) {
						if (gc.status [j + i] == 0) {
							if (j > 0) {
								if (gc.status [j + i - 1] == 1 && gc.reward [j + i - 1] == 1) {
									gc.status [j + i] = 1;
									achievementToSave = true;
								}
							} else {
								gc.status [j + i] = 1;
								achievementToSave = true;
							}
						} else {
							if (gc.reward [j + i] == 0) {
								syncStatus = true;
							}
						}
					}

				}				
			}
		}
		if (achievementToSave ||syncStatus) {
            optionsMenuAnim.SetBool("HasEvent", true);
            achievementMenuAnim.SetBool("HasEvent", true);
			mc.achievementsMenu.GetComponent<Image> ().color = mc.disabledColor;
		}
	}

	// Stops the achievements animation on the main menu button
	public void StopMenuAnimation () {
		optionsMenuAnim.SetBool ("HasEvent", false);
	}

	// Stops the achievements animation on the achievements menu button
	public void StopAchievementAnim () {
		achievementMenuAnim.SetBool ("HasEvent", false);
	}

	// Loads the achievement menu and its items
	public IEnumerator OpenAchievementMenu () {
		// Removes rows from any earlier opening, because ClaimReward restarts this coroutine to
		// refresh the list.
		foreach(Transform child in achParent.transform) {
			Destroy(child.gameObject);
		}
		CheckLocalProgress ();
		GameObject loader = Instantiate(loaderPrefab, loaderPrefab.transform.position, loaderPrefab.transform.rotation);
		loader.transform.SetParent (loaderParent.transform);
		loader.transform.localScale = Vector3.one;
		// A zero sizeDelta makes the rect fill exactly the area between its anchors.
		loader.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		// Waits until the whole list is built before the loader is removed and the list is shown.
		yield return StartCoroutine( PopulateAchievementMenu());
		Destroy (loader);
		achParent.SetActive (true);

	}

	// Loads the achievements of the achievements menu
	public IEnumerator PopulateAchievementMenu () {
		// Fills achs before the sync check below reads it.
		MakeAchievementList ();
		int categoryIndex = -1;
		// For each category, the branches below pick the row to show. It is a locked tier 0, the
		// next locked tier once the tier before it is claimed, an unlocked tier awaiting its
		// claim, or a COMPLETED row once tier 2 is claimed. If tiers were unlocked in order, each
		// category gets exactly one row. For example, tier 0 claimed and tier 1 locked shows tier
		// 1 with its progress.
		for (int i = 0; i < 27; i += 3) {
			categoryIndex++;

			for (int j = 0; j < 3; j++) {
				if (gc.status [j + i] == 0) {
					if (j == 0) {
						GameObject achItem = Instantiate(achPrefab, achPrefab.transform.position, achPrefab.transform.rotation);
						achItem.transform.SetParent (achParent.transform);
						achItem.transform.localScale = Vector3.one;
						achItem.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
						AchievementPrefab achItemScript = achItem.GetComponent<AchievementPrefab> ();

						// Locked rows use starsprites[tier] and unlocked rows use starsprites[tier
						// + 1], so starsprites needs four entries.
						achItemScript.starSprite.sprite = starsprites [j];
						achItemScript.achTitle.text = achievementTitles [categoryIndex];
						achItemScript.achDescription.text = achievementDescriptions [categoryIndex];
						achItemScript.achButtonText.text = "$ " + achievementRewards [j + i].ToString ();
						achItemScript.achReward = achievementRewards [j + i];
						// Locked rows show the reward amount but cannot be claimed.
						achItemScript.achButton.interactable = false;
						achItemScript.achIndex = j + i;
						achItemScript.totalprogress = achievementTargets[j + i];
						achItemScript.currentProgress = gc.currentProgress [categoryIndex];
						achItemScript.enabled = true;

					} else {
						if (gc.status [j + i - 1] != 0) {
							// Skips the next tier while the previous one still waits to be
							// claimed, so only the claimable row appears.
							if (gc.reward [j + i - 1] == 0) {
								continue;
							}
							GameObject achItem = Instantiate(achPrefab, achPrefab.transform.position, achPrefab.transform.rotation);
							achItem.transform.SetParent (achParent.transform);
							achItem.transform.localScale = Vector3.one;
							achItem.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
							AchievementPrefab achItemScript = achItem.GetComponent<AchievementPrefab> ();
							achItemScript.starSprite.sprite = starsprites [j];
							achItemScript.achTitle.text = achievementTitles [categoryIndex];
							achItemScript.achDescription.text = achievementDescriptions [categoryIndex];
							achItemScript.achButtonText.text = "$ " + achievementRewards [j + i].ToString ();
							achItemScript.achReward = achievementRewards [j + i];
							achItemScript.achButton.interactable = false;
							achItemScript.achIndex = j + i;
							achItemScript.totalprogress = achievementTargets[j + i];
							achItemScript.currentProgress = gc.currentProgress [categoryIndex];
							achItemScript.enabled = true;
						}
					}
				} else {

					if (gc.reward [j + i] == 1) {
                        // Claimed tiers not yet marked synchronised are reported when the player
                        // is signed in and the achievement is not already unlocked on Play Games.
                        // Short-circuit evaluation keeps GetAchievement from running unless the
                        // first two checks pass.
                        if (gc.syncronised[j + i] == 0 && GooglePlayManager.instance.mAuthentiated && !PlayGamesPlatform.Instance.GetAchievement(achs[i + j]).IsUnlocked) {
                            // The callback runs later, after the loop counters have moved on, so
                            // it needs this per-iteration copy of the index.
                            int syncIndex = j + i;
                            // Progress 100 completes the achievement on Play Games. Only a
                            // successful report sets the local flag and saves it, so a failed
                            // report is retried the next time the list is populated.
                            PlayGamesPlatform.Instance.ReportProgress(achs[i + j], 100, (bool success) =>
                            {
                                if (success)
                                {
                                    gc.syncronised[syncIndex] = 1;
                                    gc.SaveAchievementData();

                                }
                            });
                        }
                        // Claimed tiers 0 and 1 get no row of their own, because the following
                        // tier's row stands for the category. Only a claimed tier 2 shows
                        // COMPLETED.
                        if (j == 2) {
							GameObject achItem = Instantiate(achPrefab, achPrefab.transform.position, achPrefab.transform.rotation);
							achItem.transform.SetParent (achParent.transform);
							achItem.transform.localScale = Vector3.one;
							achItem.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
							AchievementPrefab achItemScript = achItem.GetComponent<AchievementPrefab> ();

							achItemScript.starSprite.sprite = starsprites [j + 1];
							achItemScript.achTitle.text = achievementTitles [categoryIndex];
							achItemScript.achDescription.text = achievementDescriptions [categoryIndex];
							achItemScript.achButtonText.text = "COMPLETED";
							achItemScript.achButton.interactable = false;
							// Makes the button image transparent, leaving only the COMPLETED text.
							achItemScript.achbuttonImage.color = new Color (0, 0, 0, 0);
							achItemScript.achIndex = j + i;
							achItemScript.totalprogress = achievementTargets[j + i];
							achItemScript.currentProgress = gc.currentProgress [categoryIndex];
							achItemScript.enabled = true;
						}
					} else {
                        
                        GameObject achItem = Instantiate(achPrefab, achPrefab.transform.position, achPrefab.transform.rotation);
                        achItem.transform.SetParent (achParent.transform);
						achItem.transform.localScale = Vector3.one;
						achItem.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
						AchievementPrefab achItemScript = achItem.GetComponent<AchievementPrefab> ();

						achItemScript.starSprite.sprite = starsprites [j + 1];
						achItemScript.achTitle.text = achievementTitles [categoryIndex];
						achItemScript.achDescription.text = achievementDescriptions [categoryIndex];
						achItemScript.achButtonText.text = "$ " + achievementRewards [j + i].ToString ();
						achItemScript.achReward = achievementRewards [j + i];
						achItemScript.achButton.interactable = true;
						achItemScript.achIndex = j + i;
                        // Caps the shown progress at the target, so 30000 earned against a 25000
                        // target displays 25000/25000 and a full bar.
                        if (gc.currentProgress[categoryIndex] > achievementTargets[j + i]) {
                            achItemScript.totalprogress = achievementTargets[j + i];
                            achItemScript.currentProgress = achievementTargets[j + i];
                        } else {
                            achItemScript.totalprogress = achievementTargets[j + i];
                            achItemScript.currentProgress = gc.currentProgress[categoryIndex];
                        }
                        achItemScript.enabled = true;

                    }
				}
			}
		}
		// The single yield ends the coroutine on the next frame, which is when OpenAchievementMenu
		// resumes.
		yield return null;
	}

	//	Maps the achievements IDs to their corresponding index
	public void MakeAchievementList () {
		// Each achs entry is the Play Games ID for the achievement with the same index.
		achs[0] =  "YOUR_ACHIEVEMENT_ID_0";
		achs[1] =  "YOUR_ACHIEVEMENT_ID_1";
		achs[2] =  "YOUR_ACHIEVEMENT_ID_2";
		achs[3] =  "YOUR_ACHIEVEMENT_ID_3";
		achs[4] =  "YOUR_ACHIEVEMENT_ID_4";
		achs[5] =  "YOUR_ACHIEVEMENT_ID_5";
		achs[6] =  "YOUR_ACHIEVEMENT_ID_6";
		achs[7] =  "YOUR_ACHIEVEMENT_ID_7";
		achs[8] =  "YOUR_ACHIEVEMENT_ID_8";
		achs[9] =  "YOUR_ACHIEVEMENT_ID_9";
		achs[10] =  "YOUR_ACHIEVEMENT_ID_10";
		achs[11] =  "YOUR_ACHIEVEMENT_ID_11";
		achs[12] =  "YOUR_ACHIEVEMENT_ID_12";
		achs[13] =  "YOUR_ACHIEVEMENT_ID_13";
		achs[14] =  "YOUR_ACHIEVEMENT_ID_14";
		achs[15] =  "YOUR_ACHIEVEMENT_ID_15";
		achs[16] =  "YOUR_ACHIEVEMENT_ID_16";
		achs[17] =  "YOUR_ACHIEVEMENT_ID_17";
		achs[18] =  "YOUR_ACHIEVEMENT_ID_18";
		achs[19] =  "YOUR_ACHIEVEMENT_ID_19";
		achs[20] =  "YOUR_ACHIEVEMENT_ID_20";
		achs[21] =  "YOUR_ACHIEVEMENT_ID_21";
		achs[22] =  "YOUR_ACHIEVEMENT_ID_22";
		achs[23] =  "YOUR_ACHIEVEMENT_ID_23";
		achs[24] =  "YOUR_ACHIEVEMENT_ID_24";
		achs[25] =  "YOUR_ACHIEVEMENT_ID_25";
		achs[26] =  "YOUR_ACHIEVEMENT_ID_26";
	}
}
