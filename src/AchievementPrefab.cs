using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/*
 * This class dynamically loads Achievement items to the achievement canvas.
*/

public class AchievementPrefab : MonoBehaviour {

	//	The achievement item components ( Star image, Achievement Title, Achievement Description, Achievement Progress, Progress Bar and Reward )
	public Image starSprite;
	public Text achTitle;
	public Text achDescription;
    public Image achbuttonImage;
    public Button achButton;
	public Text achButtonText;
    public Slider progressSlider;
    public Text progressText;

	//	The Achievement reference values
	public int achIndex;
	public int achReward;
	public int currentProgress;
    public int totalprogress;

	//	A reference to the Main Menu controller
	MainMenuController maincontrol;
    public float sliderValue;


	// Initializes the Achievement components with the achievement data and starts the achievement progress bar coroutine
	void Start () {
		maincontrol = GameObject.FindWithTag ("MainMenuControl").GetComponent<MainMenuController> ();

        sliderValue = 0f;
        progressSlider.value = sliderValue;
        progressText.text = currentProgress.ToString() + "/" + totalprogress.ToString();
        StartCoroutine(animateSliderValue());
    }

	IEnumerator animateSliderValue() {
		yield return new WaitForSeconds (0.5f);
		// The ratio goes above 1 when progress exceeds the target; the slider clamps it at its
		// maximum.
		float currentValue = (float)currentProgress / (float)totalprogress;
		while (sliderValue < currentValue) {
            // The step is 0.01 every 0.01 s, so a full bar takes about one second after the
            // half-second delay.
            sliderValue += 0.01f;
            progressSlider.value = sliderValue;
            yield return new WaitForSeconds(0.01f);
        }
        // Snaps to the exact ratio, because the loop overshoots by up to one step.
        progressSlider.value = currentValue;
    }

	//	This method is called when the player claims the achievement reward.
	//	It Updates the reward status of the achievement, it also updates the money earned
	//	And finally it reloads the achievement menu
	public void ClaimReward () {
		// Disabled first so a second click cannot claim the same reward twice before the menu
		// reloads.
		achButton.interactable = false;
		GameController gc = GameController.instance;
		// Setting the reward flag is what lets the next tier in the category unlock in
		// CheckAchToSave.
		gc.reward [achIndex] = 1;
        gc.playerMoney += achReward;
        gc.totalmoneyEarned += achReward;
        gc.SavePlayerData ();
		gc.SaveStatsData ();
		gc.SaveAchievementData ();
		AchievementsManager am = GameObject.FindWithTag ("AchievementManager").GetComponent<AchievementsManager>();

		LeaderBoardManager lm = GameObject.FindWithTag ("LeaderBoardManager").GetComponent<LeaderBoardManager>();
		lm.ReportProgress ();
        // Runs after the reward is saved so the next tier can unlock immediately if its target is
        // already met.
        am.CheckAchToSave();
        // Started by name, so it can later be stopped by name; it rebuilds the list and destroys
        // this item.
        am.StartCoroutine("OpenAchievementMenu");
		maincontrol.buttonAudioSource.Play ();


    }
}
