/*
 * Fills two Google Play Games leaderboard panels, one for wins and one for money earned, and
 * reports the player's stats to them. GetScores first calls OpenList to re-enable every row and
 * hide the panels, then shows a loader. If GooglePlayManager.instance.mAuthentiated is set, it
 * asks for the top three of each board, and when the player is not among them a second,
 * player-centred query fills the rows around the player. The wins and money chains run side by
 * side and share one loader, which either chain may remove. LeaderBoardSignIn authenticates in a
 * coroutine and then calls GetScores, while ReportProgress sends only stats that grew since the
 * last successful report.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The public Text and GameObject fields are set in the Inspector, and every method here writes to
/// them directly, so an unset reference fails as soon as its row or panel is touched.
/// </summary>
public class LeaderBoardManager : MonoBehaviour 
{
	/// <summary>
	/// Set from GameController.instance in OnEnable and read only by ReportProgress, so that method
	/// relies on this component having been enabled first.
	/// </summary>
	private GameController gc;
	/// <summary>
	/// Top-three rows of the wins board hold a name and a score for each place, but no rank.
	/// </summary>
	public Text winnerFirstName;
	public Text winnerFirstScore;
	public Text winnerSecName;
	public Text winnerSecScore;
	public Text winnerThirdName;
	public Text winnerThirdScore;
	/// <summary>
	/// Rows around the player, filled from the player-centred query: the entry above, the player
	/// and the entry below, each with its rank. They are hidden when the player is already in the
	/// top three.
	/// </summary>
	public Text winnerBeforeName;
	public Text winnerBeforeScore;
	public Text winnerBeforeRank;
	public Text winnerAfterName;
	public Text winnerAfterScore;
	public Text winnerAfterRank;
	public Text winnerPlayerName;
	public Text winnerPlayerScore;
	public Text winnerPlayerRank;
	
	/// <summary>
	/// Money board rows are laid out as the wins rows are, and money scores are shown with a "$ "
	/// prefix.
	/// </summary>
	public Text richFirstName;
	public Text richFirstScore;
	public Text richSecName;
	public Text richSecScore;
	public Text richThirdName;
	public Text richThirdScore;
	public Text richBeforeName;
	public Text richBeforeScore;
	public Text richBeforeRank;
	public Text richAfterName;
	public Text richAfterScore;
	public Text richAfterRank;
	public Text richPlayerName;
	public Text richPlayerScore;
	public Text richPlayerRank;
	/// <summary>
	/// Panel holding both boards; GetScores activates it once the requests are issued.
	/// </summary>
	public GameObject listParent;
	public GameObject onlineWinBoard;
	public GameObject moneyBoard;
	/// <summary>
	/// The loader prefab is cloned under loaderParent while scores load or sign-in runs.
	/// </summary>
	public GameObject loaderParent;
	public GameObject loaderPrefab;
	/// <summary>
	/// Shown instead of the boards when the player is not signed in.
	/// </summary>
	public GameObject signInButton;

	void OnEnable () 
	{
		// Runs each time the component is enabled, so gc follows whatever GameController.instance
		// holds at that moment.
		gc = GameController.instance;
	}

	/// <summary>
	/// Resets the boards before a load. Every Text is re-enabled because an earlier result may have
	/// disabled rows, and both boards and their parent are hidden so old values stay out of sight
	/// until new results arrive.
	/// </summary>
	public void OpenList()
	{
		winnerBeforeName.enabled = true;
		winnerBeforeScore.enabled = true;
		winnerBeforeRank.enabled = true;
		winnerAfterName.enabled = true;
		winnerAfterScore.enabled = true;
		winnerAfterRank.enabled = true;
		winnerPlayerName.enabled = true;
		winnerPlayerScore.enabled = true;
		winnerPlayerRank.enabled = true;

		winnerFirstName.enabled = true;
		winnerFirstScore.enabled = true;
		winnerSecName.enabled = true;
		winnerSecScore.enabled = true;
		winnerThirdName.enabled = true;
		winnerThirdScore.enabled = true;

		richFirstName.enabled = true;
		richFirstScore.enabled = true;
		richSecName.enabled = true;
		richSecScore.enabled = true;
		richThirdName.enabled = true;
		richThirdScore.enabled = true;

		richBeforeName.enabled = true;
		richBeforeScore.enabled = true;
		richBeforeRank.enabled = true;
		richAfterName.enabled = true;
		richAfterScore.enabled = true;
		richAfterRank.enabled = true;
		richPlayerName.enabled = true;
		richPlayerScore.enabled = true;
		richPlayerRank.enabled = true;

		onlineWinBoard.SetActive(false);
		moneyBoard.SetActive(false);
		listParent.SetActive (false);
	}

	/// <summary>
	/// Loads both leaderboards and fills the Text rows. Each board is activated by its own
	/// callbacks, so the two may appear at different times; when the player is not signed in, only
	/// the sign-in button is shown.
	/// </summary>
	public void GetScores()
	{
		OpenList ();
		signInButton.SetActive (false);
		// The loader is cloned at the prefab's own position and rotation, then reparented. Unit
		// scale and a zero sizeDelta make its RectTransform take exactly the area between its
		// anchors inside loaderParent.
		var loader = Instantiate (loaderPrefab, loaderPrefab.transform.position, loaderPrefab.transform.rotation);
		loader.transform.SetParent (loaderParent.transform);
		loader.transform.localScale = Vector3.one;
		loader.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		var pPlatform = PlayGamesPlatform.Instance;

		if (GooglePlayManager.instance.mAuthentiated) 
		{
			//WinList
			bool playerInTheList = false;
			// These lists are captured by the callbacks below, and each callback clears its list
			// before refilling it.
			List<PlayGamesScore> winnerScores = new List<PlayGamesScore>() ;
			List<PlayGamesScore> winnerSecondScores = new List<PlayGamesScore>() ;
			List<PlayGamesScore> moneyScores = new List<PlayGamesScore>() ;
			List<PlayGamesScore> moneySecondScores = new List<PlayGamesScore>() ;

			// Asks for the top three public, all-time wins entries; everything inside the lambda
			// runs when the result comes back.
			pPlatform.LoadScores("YOUR_WINS_LEADERBOARD_ID", LeaderboardStart.TopScores, 3, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, winresult =>
				{
					if (winresult.Valid) 
					{
						if (winresult.Scores.Length > 0) 
						{
							winnerScores.Clear();
							foreach (var score in winresult.Scores) 
							{
								winnerScores.Add(score);
								// A CompareTo result of 0 means the entry's userID equals the
								// signed-in player's ID, so the player already appears in the top
								// three and no player-centred query is needed.
								if (score.userID.CompareTo(pPlatform.GetUserId ()) == 0) 
								{
									playerInTheList = true;
								}
							}

							// Sort is only called with two or more entries and uses the default
							// comparer of PlayGamesScore; the order of the rows on screen follows
							// it.
							if (winnerScores.Count>1) 
							{
								winnerScores.Sort();
							}

							// IDs are taken from the sorted list, so ID i belongs to the score
							// shown in row i. The names array has the same length and is filled by
							// index in the LoadUsers callback.
							var userIDs = new string[winresult.Scores.Length];
							var winnerUserNames = new string[winresult.Scores.Length];

							for (int i = 0; i < userIDs.Length; i++) 
							{
								userIDs [i] = winnerScores [i].userID;
							}
							// When the profile reply is empty, the top rows keep their previous
							// text, but the player-centred step below still runs.
							pPlatform.LoadUsers (userIDs, winnerUserscallback => {
								if (winnerUserscallback.Length > 0) 
								{
									for (int i = 0; i < winnerUserscallback.Length; i++) 
									{
										winnerUserNames [i] = winnerUserscallback [i].userName;
									}

									// The score count decides how many top rows get real values,
									// and missing places show "-". For example, two scores fill
									// first and second and set third to "-". The "0" format prints
									// a value of 1500 as 1500.
									if (winnerScores.Count == 3) 
									{
										winnerFirstName.text = winnerUserNames [0];
										winnerFirstScore.text = winnerScores [0].value.ToString ("0");

										winnerSecName.text = winnerUserNames [1];
										winnerSecScore.text = winnerScores [1].value.ToString ("0");

										winnerThirdName.text = winnerUserNames [2];
										winnerThirdScore.text = winnerScores [2].value.ToString ("0");
									} 
									else if (winnerScores.Count == 2) 
									{
										winnerFirstName.text = winnerUserNames [0];
										winnerFirstScore.text = winnerScores [0].value.ToString ("0");

										winnerSecName.text = winnerUserNames [1];
										winnerSecScore.text = winnerScores [1].value.ToString ("0");

										winnerThirdName.text = "-";
										winnerThirdScore.text = "-";
									} 
									else if (winnerScores.Count == 1) 
									{
										winnerFirstName.text = winnerUserNames [0];
										winnerFirstScore.text = winnerScores [0].value.ToString ("0");

										winnerSecName.text = "-";
										winnerSecScore.text = "-";

										winnerThirdName.text = "-";
										winnerThirdScore.text = "-";
									}
								}

								// Only when the player is not in the top three is a second query
								// made, centred on the player with up to three entries, for the
								// before, player and after rows.
								if (!playerInTheList) 
								{
									pPlatform.LoadScores("YOUR_WINS_LEADERBOARD_ID", LeaderboardStart.PlayerCentered, 3, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, winSecResult =>
										{
											if (winSecResult.Valid) 
											{
												// With fewer than two entries, the surrounding rows
												// keep whatever text they held, and the board is
												// still shown below.
												if (winSecResult.Scores.Length > 1) 
												{
													winnerSecondScores.Clear();
													foreach (var score in winSecResult.Scores) 
													{
														winnerSecondScores.Add(score);
													}

													if (winnerSecondScores.Count>1) 
													{
														winnerSecondScores.Sort();
													}

													var secondRowUserIDs = new string[winSecResult.Scores.Length];
													var winSecondUserNames = new string[winSecResult.Scores.Length];

													for (int i = 0; i < secondRowUserIDs.Length; i++) 
													{
														secondRowUserIDs [i] = winnerSecondScores [i].userID;
													}
													pPlatform.LoadUsers (secondRowUserIDs, winSecondcallback => {
														if (winSecondcallback.Length > 1) 
														{
															for (int j = 0; j < winSecondcallback.Length; j++) 
															{
																winSecondUserNames [j] = winSecondcallback [j].userName;
															}

															// With three entries, index 0 fills the row above, 1
															// the player row and 2 the row below, each with its
															// rank. With two entries, index 1 fills the player
															// row and the after row shows "-".
															if (winnerSecondScores.Count == 3) 
															{
																winnerBeforeName.text = winSecondUserNames [0];
																winnerBeforeScore.text = winnerSecondScores [0].value.ToString ("0");
																winnerBeforeRank.text = winnerSecondScores [0].rank.ToString ("0");

																winnerPlayerName.text = winSecondUserNames [1];
																winnerPlayerScore.text = winnerSecondScores [1].value.ToString ("0");
																winnerPlayerRank.text = winnerSecondScores [1].rank.ToString ("0");

																winnerAfterName.text = winSecondUserNames [2];
																winnerAfterScore.text = winnerSecondScores [2].value.ToString ("0");
																winnerAfterRank.text = winnerSecondScores [2].rank.ToString ("0");
															} 
															else if (winnerSecondScores.Count == 2) 
															{
																winnerBeforeName.text = winSecondUserNames [0];
																winnerBeforeScore.text = winnerSecondScores [0].value.ToString ("0");
																winnerBeforeRank.text = winnerSecondScores [0].rank.ToString ("0");

																winnerPlayerName.text = winSecondUserNames [1];
																winnerPlayerScore.text = winnerSecondScores [1].value.ToString ("0");
																winnerPlayerRank.text = winnerSecondScores [1].rank.ToString ("0");

																winnerAfterName.text = "-";
																winnerAfterScore.text = "-";
																winnerAfterRank.text = "-";
															} 
														}
													});
												}
											} 
											else 
											{
												// An invalid player-centred result fills all nine
												// surrounding cells with "-", and they stay visible.
												winnerBeforeName.text = "-";
												winnerBeforeScore.text = "-";
												winnerBeforeRank.text = "-";

												winnerAfterName.text = "-";
												winnerAfterScore.text = "-";
												winnerAfterRank.text = "-";

												winnerPlayerName.text = "-";
												winnerPlayerScore.text = "-";
												winnerPlayerRank.text = "-";
											}

											// The player-centred path also shows the wins board
											// and removes the shared loader. Unity's object test
											// is false once the loader has been destroyed, so a
											// later removal by either board is skipped.
											onlineWinBoard.SetActive(true);
											if (loader) 
											{
												Destroy(loader);
											}
										});
								} 
								else 
								{
									// When the player is already in the top three, the surrounding
									// rows are hidden rather than blanked.
									winnerBeforeName.enabled = false;
									winnerBeforeScore.enabled = false;
									winnerBeforeRank.enabled = false;
									winnerAfterName.enabled = false;
									winnerAfterScore.enabled = false;
									winnerAfterRank.enabled = false;
									winnerPlayerName.enabled = false;
									winnerPlayerScore.enabled = false;
									winnerPlayerRank.enabled = false;

									onlineWinBoard.SetActive(true);
									if (loader) 
									{
										Destroy(loader);
									}
								}
							});
						} 
						else 
						{
							// When the board has no entries yet, the top rows get "-" and the
							// surrounding rows are hidden, and no name or player-centred query is
							// made.
							playerInTheList = true;

							winnerFirstName.text = "-";
							winnerFirstScore.text = "-";
							winnerSecName.text = "-";
							winnerSecScore.text = "-";
							winnerThirdName.text = "-";
							winnerThirdScore.text = "-";

							winnerBeforeName.enabled = false;
							winnerBeforeScore.enabled = false;
							winnerBeforeRank.enabled = false;
							winnerAfterName.enabled = false;
							winnerAfterScore.enabled = false;
							winnerAfterRank.enabled = false;
							winnerPlayerName.enabled = false;
							winnerPlayerScore.enabled = false;
							winnerPlayerRank.enabled = false;
						}
					} 
					else 
					{
						// An invalid top-three result blanks only the top rows; the surrounding
						// rows keep their current text and the enabled state OpenList gave them.
						winnerFirstName.text = "-";
						winnerFirstScore.text = "-";
						winnerSecName.text = "-";
						winnerSecScore.text = "-";
						winnerThirdName.text = "-";
						winnerThirdScore.text = "-";
					}

					// Runs on every path of this callback, including straight after the LoadUsers
					// request, so the wins board is shown and the loader removed whether or not
					// the names and player rows have been filled yet.
					onlineWinBoard.SetActive(true);
					if (loader) 
					{
						Destroy(loader);
					}
				});


			//MoneysList
			bool playerInRichList = false;

			// The money board goes through the same steps as the wins board, using its own lists
			// and flag; its callbacks do not depend on the wins callbacks.
			pPlatform.LoadScores("YOUR_MONEY_LEADERBOARD_ID", LeaderboardStart.TopScores, 3, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, moneyResult =>
				{
					if (moneyResult.Valid) 
					{
						// An empty but valid money result sets no text.
						if (moneyResult.Scores.Length > 0) 
						{
							moneyScores.Clear();
							foreach (var score in moneyResult.Scores) 
							{
								moneyScores.Add(score);
								if (score.userID.CompareTo(pPlatform.GetUserId ()) == 0) 
								{
									playerInRichList = true;
								}
							}

							if (moneyScores.Count>1) 
							{
								moneyScores.Sort();
							}

							var userIDs = new string[moneyResult.Scores.Length];
							var userNames = new string[moneyResult.Scores.Length];

							for (int i = 0; i < userIDs.Length; i++) 
							{
								userIDs [i] = moneyScores [i].userID;
							}
							pPlatform.LoadUsers (userIDs, userIDcallback => {
								if (userIDcallback.Length > 0) 
								{
									for (int i = 0; i < userIDcallback.Length; i++) 
									{
										userNames [i] = userIDcallback [i].userName;
									}

									// Money values get a "$ " prefix, so a value of 2500 shows as
									// "$ 2500". Missing places show "-" with no prefix.
									if (moneyScores.Count == 3) 
									{
										richFirstName.text = userNames[0];
										richFirstScore.text = "$ "+moneyScores [0].value.ToString("0");

										richSecName.text = userNames[1];
										richSecScore.text ="$ "+ moneyScores [1].value.ToString("0");

										richThirdName.text = userNames[2];
										richThirdScore.text = "$ "+moneyScores [2].value.ToString("0");
									} 
									else if (moneyScores.Count == 2) 
									{
										richFirstName.text = userNames[0];
										richFirstScore.text = "$ "+moneyScores [0].value.ToString("0");

										richSecName.text = userNames[1];
										richSecScore.text = "$ "+moneyScores [1].value.ToString("0");

										richThirdName.text = "-";
										richThirdScore.text = "-";
									} 
									else if (moneyScores.Count == 1) 
									{
										richFirstName.text = userNames[0];
										richFirstScore.text = "$ "+moneyScores [0].value.ToString("0");

										richSecName.text = "-";
										richSecScore.text = "-";

										richThirdName.text = "-";
										richThirdScore.text = "-";
									}
								}

								// As on the wins board, the player-centred money query runs only
								// when the player was not matched in the top three.
								if (!playerInRichList) 
								{
									pPlatform.LoadScores("YOUR_MONEY_LEADERBOARD_ID", LeaderboardStart.PlayerCentered, 3, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, moneySecondResult =>
										{
											if (moneySecondResult.Valid) 
											{
												// At least two entries are needed; with one or none,
												// the surrounding money rows keep their current
												// state.
												if (moneySecondResult.Scores.Length > 1) 
												{
													moneySecondScores.Clear();
													foreach (var score in moneySecondResult.Scores) 
													{
														moneySecondScores.Add(score);
														if (score.userID.CompareTo(pPlatform.GetUserId ()) == 0) 
														{
															playerInRichList = true;
														}
													}

													if (moneySecondScores.Count>1) 
													{
														moneySecondScores.Sort();
													}

													var moneySecondUserIDs = new string[moneySecondResult.Scores.Length];
													var secondRowUserNames = new string[moneySecondResult.Scores.Length];

													for (int i = 0; i < moneySecondUserIDs.Length; i++) 
													{
														moneySecondUserIDs[i] = moneySecondScores[i].userID;
													}
													pPlatform.LoadUsers (moneySecondUserIDs, secondUserProfiles => {
														if (secondUserProfiles.Length > 1) 
														{
															for (int i = 0; i < secondUserProfiles.Length; i++) 
															{
																secondRowUserNames[i] = secondUserProfiles [i].userName;
															}

															// Three entries fill the before, player and after
															// rows in index order with their ranks. With two
															// entries, the after row is hidden instead of
															// showing "-" as on the wins board.
															if (moneySecondScores.Count == 3) 
															{
																richBeforeName.text = secondRowUserNames[0];
																richBeforeScore.text = "$ "+moneySecondScores [0].value.ToString("0");
																richBeforeRank.text = moneySecondScores [0].rank.ToString("0");

																richPlayerName.text = secondRowUserNames[1];
																richPlayerScore.text = "$ "+moneySecondScores [1].value.ToString("0");
																richPlayerRank.text = moneySecondScores [1].rank.ToString("0");

																richAfterName.text = secondRowUserNames[2];
																richAfterScore.text = "$ "+moneySecondScores [2].value.ToString("0");
																richAfterRank.text = moneySecondScores [2].rank.ToString("0");
															} 
															else if (moneySecondScores.Count == 2) 
															{
																richBeforeName.text = secondRowUserNames[0];
																richBeforeScore.text = "$ "+moneySecondScores [0].value.ToString("0");
																richBeforeRank.text = moneySecondScores [0].rank.ToString("0");

																richPlayerName.text = secondRowUserNames[1];
																richPlayerScore.text = "$ "+moneySecondScores [1].value.ToString("0");
																richPlayerRank.text = moneySecondScores [1].rank.ToString("0");

																richAfterName.enabled = false;
																richAfterScore.enabled = false;
																richAfterRank.enabled = false;
															} 
														}
													});
												}
											} 
											else 
											{
												// A failed player-centred query blanks and hides the
												// rows around the player; the top three stay.
												richBeforeName.text = "-";
												richBeforeScore.text = "-";
												richPlayerName.text = "-";
												richPlayerScore.text = "-";
												richAfterName.text = "-";
												richAfterScore.text = "-";

												richBeforeName.enabled = false;
												richBeforeScore.enabled = false;
												richBeforeRank.enabled = false;
												richAfterName.enabled = false;
												richAfterScore.enabled = false;
												richAfterRank.enabled = false;
												richPlayerName.enabled = false;
												richPlayerScore.enabled = false;
												richPlayerRank.enabled = false;
											}


											// Shows the money board and removes the shared loader,
											// with the same guard as on the wins board.
											moneyBoard.SetActive(true);
											if (loader) 
											{
												Destroy(loader);
											}
										});
								} 
								else 
								{
									// When the player is in the money top three, the surrounding
									// money rows are hidden.
									richBeforeName.enabled = false;
									richBeforeScore.enabled = false;
									richBeforeRank.enabled = false;
									richAfterName.enabled = false;
									richAfterScore.enabled = false;
									richAfterRank.enabled = false;
									richPlayerName.enabled = false;
									richPlayerScore.enabled = false;
									richPlayerRank.enabled = false;

									moneyBoard.SetActive(true);
									if (loader) 
									{
										Destroy(loader);
									}
								}
							});
						} 
					} 
					else 
					{
						// This branch handles an invalid money result.
						playerInRichList = true;

						// The top money rows get "-" and the surrounding rows are hidden, since
						// there is no money data to show.
						richFirstName.text = "-";
						richFirstScore.text = "-";
						richSecName.text = "-";
						richSecScore.text = "-";
						richThirdName.text = "-";
						richThirdScore.text = "-";

						richBeforeName.enabled = false;
						richBeforeScore.enabled = false;
						richBeforeRank.enabled = false;
						richAfterName.enabled = false;
						richAfterScore.enabled = false;
						richAfterRank.enabled = false;
						richPlayerName.enabled = false;
						richPlayerScore.enabled = false;
						richPlayerRank.enabled = false;
					}

					// Shown as the wins board is, also for an empty or invalid result.
					moneyBoard.SetActive(true);
				});

			// Reached right after both requests are issued; the boards inside stay hidden from
			// OpenList until one of the callbacks activates them.
			listParent.SetActive (true);
		} 
		else 
		{
			// Not signed in: no request is made, the loader is removed and the sign-in button is
			// offered instead. After a successful sign-in, LeaderBoardSignInButton leads back to
			// GetScores.
			if (loader) 
			{
				Destroy (loader);
			}
			signInButton.SetActive (true);
		}
	}

	public void LeaderBoardSignInButton()
	{
		// Sign-in runs as a coroutine so it can wait across frames for the authentication
		// callback.
		StartCoroutine (LeaderBoardSignIn ());
	}

	IEnumerator LeaderBoardSignIn()
	{
		// The button is disabled while authentication runs. Only this callback sets mAuthentiated,
		// and only to true, so a failed attempt leaves the flag as it was.
		var button = signInButton.GetComponent<Button> ();
		button.interactable = false;
		var loader = Instantiate (loaderPrefab, loaderPrefab.transform.position, loaderPrefab.transform.rotation);
		loader.transform.SetParent (loaderParent.transform);
		loader.transform.localScale = Vector3.one;
		loader.GetComponent<RectTransform> ().sizeDelta = Vector2.zero;
		// The callback clears this flag on success and on failure alike, and the loop below waits
		// on it.
		var authenticating = true;

		PlayGamesPlatform.Instance.Authenticate ((bool success) => 
			{
				authenticating = false;

				if (success) 
				{
					GooglePlayManager.instance.mAuthentiated = true;
					Debug.Log ("Login successful!");
				} 
			}, false);

		// The flag is checked straight away and then every half second. If the callback comes
		// after 1.2 s, the checks at 0, 0.5 and 1.0 s find it still pending, and the check at 1.5
		// s lets the coroutine go on.
		while (authenticating) 
		{
			yield return new WaitForSeconds (0.5f);
		}

		if (GooglePlayManager.instance.mAuthentiated) 
		{
			// GetScores makes its own loader and hides signInButton, so the button is not
			// re-enabled on this path.
			GetScores ();
		} 
		else 
		{
			button.interactable = true;
			GameObject.FindWithTag ("MainMenuControl").GetComponent<MainMenuController> ().DisplayWarning ("Sign-In Failed");
		}
		// Removes only the loader made here; the loader made by GetScores is removed by its own
		// callbacks.
		Destroy (loader);
	}

	/// <summary>
	/// Each stat is sent only if it grew since the last successful report, and the new value is
	/// recorded only when the report succeeds, so a failed report is retried on the next call. For
	/// example, lastReportedWinStat 4 with onlineRaceWins 6 sends 6; after that succeeds, a later
	/// call with 6 wins sends nothing.
	/// </summary>
	public void ReportProgress()
	{
		var pPlatform = PlayGamesPlatform.Instance;
		if (GooglePlayManager.instance.mAuthentiated) 
		{
			if (gc.lastReportedWinStat < gc.onlineRaceWins) 
			{
				pPlatform.ReportScore (gc.onlineRaceWins, "YOUR_WINS_LEADERBOARD_ID", (bool success) => {
					if (success) 
					{
						gc.lastReportedWinStat = gc.onlineRaceWins;
					} 
				});
			}
			if (gc.lastReportedMoneyStat < gc.totalmoneyEarned) 
			{
				pPlatform.ReportScore (gc.totalmoneyEarned, "YOUR_MONEY_LEADERBOARD_ID", (bool success) => {
					if (success) 
					{
						gc.lastReportedMoneyStat = gc.totalmoneyEarned;
					} 
				});
			}
		}
		// Called every time, whether or not the player is signed in, and without waiting for the
		// report callbacks.
		gc.SaveStatsData ();
	}
}
