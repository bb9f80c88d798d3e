using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

/*
 * This class represents the Achievement Data
 * When running the game, it loads the status of the achievements (locked, unlocked), the reward status (received, not received) and its synchronisation status
*/

[System.Serializable]
public class AchievementData {

	// Achievement status, reward status and synchronisation status
	public int[] status;
	public int[] reward;
	public int[] syncronised;

	// The Local Progress status of the player
    public int[] currentProgress;

	// This class constructor
	public AchievementData () {
		// There are 27 achievements in 9 categories of 3 tiers; index = category * 3 + tier.
		status = new int[27];
		reward = new int[27];
		syncronised = new int[27];
		// One progress counter per category, so this length must match the category count.
		currentProgress = new int[9];
	} 
}
