/*
 * Claim handler for a reward card: it pays the card's reward, advances the day, marks the new
 * day's slot as waiting, stamps the time and saves. It then reruns CheckDailyReward, which falls
 * into the same-day branch and redraws the card.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardPrefab : MonoBehaviour {
  public Text title;
  public Text description;
  public Slider progressSlider;
  public float currentProgress;
  public Button claimButton;
  public Text claimButtonText;
  public int reward;

  public void CollectReward()
  {
    GameController gc = GameController.instance;
    AudioSource aSource = GameObject.FindWithTag("MainMenuControl").GetComponent<AudioSource>();
    gc.playerMoney += reward;
    gc.totalmoneyEarned += reward;
    // The index stops at the last of dailyRewardCollected's ten days, so day 10 comes back daily.
    gc.dailyRewardIndex = Mathf.Min(gc.dailyRewardIndex + 1, gc.dailyRewardCollected.Length);
    // E.g. claiming day 3 pays 6000 and sets dailyRewardCollected[3] to 1.
    gc.dailyRewardCollected[gc.dailyRewardIndex - 1] = 1;
    gc.tempTime = System.DateTime.Now.Ticks.ToString();
    gc.SavePlayerData();
    gc.SaveStatsData();
    DailyRewardManager dRM = GameObject.FindWithTag("DailyRewardManager").GetComponent<DailyRewardManager>();
    dRM.CheckDailyReward();
    aSource.Play();
  }
}
