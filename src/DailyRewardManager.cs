/*
 * Sets each day's reward state from the minutes since the tick stamp in gc.tempTime and rebuilds
 * the single reward card. Slots in dailyRewardCollected hold states: 1 means collected and
 * waiting, 2 means claimable.
 */
using UnityEngine;
using System;

public class DailyRewardManager : MonoBehaviour {
  public GameObject rewardParent;
  public GameObject rewardPrefab;
  public Animator rewardMenuAnim;

  string timeNow;
  string timeTemp;


  public void CheckDailyReward() {
    GameController gc = GameController.instance;
    
    timeNow = System.DateTime.Now.Ticks.ToString();
    timeTemp = gc.tempTime;
    

    double nowTicks = Convert.ToInt64(timeNow);
    // tempTime must hold a tick count as a string, or Convert.ToInt64 throws.
    double savedTicks = Convert.ToInt64(timeTemp);
    double timeDifference = nowTicks - savedTicks;

    // Ticks are 100 ns, so 600,000,000 make one minute; 1440 minutes is a day.
    timeDifference /= 600000000f; //convert time into min.

    float time = (float)timeDifference;
    // Between one and two days after collecting, e.g. 1800 minutes, the waiting slot becomes
    // claimable.
    if (time > 1440f && time < 2880f) {
      if (gc.dailyRewardCollected[gc.dailyRewardIndex - 1] == 1) {
        rewardMenuAnim.SetBool("HasEvent",true);
        gc.dailyRewardCollected[gc.dailyRewardIndex -1] = 2;
        gc.SavePlayerData();
      }
      
    }

    else if (time <= 1440f && time >= 0f)
    {
      // same day, nothing to do
    }

    else if (time < -240f) {
      // A clock more than 240 minutes behind the saved stamp zeroes money; -240 to 0 changes
      // nothing.
      gc.playerMoney = 0;
    }

    else if (time >= 2880f) {
      // Two days or more restarts at day 1 with only slot 0 claimable and a fresh stamp.
      gc.dailyRewardIndex = 1;
      gc.dailyRewardCollected[gc.dailyRewardIndex -1] = 2;
      for (int i = 1; i < gc.dailyRewardCollected.Length; i++) {
        gc.dailyRewardCollected[i] = 0;
      }
      gc.tempTime = System.DateTime.Now.Ticks.ToString();
      gc.SavePlayerData();
    }
    
    
    RefreshRewardUI(time);
  }

  public void RefreshRewardUI(float difference)
  {
    GameController gc = GameController.instance;
    foreach(Transform item in rewardParent.transform)
    {
      Destroy(item.gameObject);
    }
    GameObject reward = Instantiate(rewardPrefab, rewardParent.transform.position, rewardPrefab.transform.rotation);
    reward.transform.SetParent(rewardParent.transform);
    reward.transform.localScale = Vector3.one;
    reward.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

    DailyRewardPrefab rP = reward.GetComponent<DailyRewardPrefab>();
    rP.title.text = "DAY " + gc.dailyRewardIndex.ToString();
    rP.description.text = " WellCome back! Rewards will improve everyday to maximum of 10 days..";
    // The reward grows 2000 per day, e.g. day 3 pays 6000; dailyRewardIndex is 1-based.
    rP.reward = gc.dailyRewardIndex * 2000;

   
    //check if has collected today
    if(gc.dailyRewardCollected[gc.dailyRewardIndex -1 ] == 1 )
    {
      // Progress is the fraction of a day waited, e.g. 720 minutes gives 0.5.
      rP.currentProgress = (difference/ 1440f);
      rP.progressSlider.value = rP.currentProgress;
      rP.claimButton.interactable = false;
      rP.claimButtonText.text = "$ " + (gc.dailyRewardIndex*2000).ToString(); 
    }
      
    else if(gc.dailyRewardCollected[gc.dailyRewardIndex-1] == 2)
    {
      rewardMenuAnim.SetBool("HasEvent",true);
      rP.progressSlider.value = 1f;
      rP.claimButton.interactable = true;
      rP.claimButtonText.text = "$ " + (gc.dailyRewardIndex * 2000).ToString();
    }
  }

}
