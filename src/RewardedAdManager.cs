using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections;

/// <summary>
/// Offers a rewarded video in a PopUp once the wait since gc.rewardTempTime is over. Every watched
/// video raises gc.playerAdShown, and the reward grows with that level.
/// </summary>
public class RewardedAdManager : MonoBehaviour
{
    public GameObject popUp;
    public GameObject popUpParent;

    /// <summary>
    /// Minutes from the last watched video to the next offer, and from a declined offer to the next.
    /// </summary>
    [System.NonSerialized]
    public float waitMinutes = 30f;
    /// <summary>
    /// Level n pays n times this amount.
    /// </summary>
    [System.NonSerialized]
    public int rewardPerLevel = 1000;

    private string placementId = "rewardedVideo";
    private int offerAmount;

    /// <summary>
    /// Counts the rest of the wait from rewardTempTime; an offer already due shows on the next frame.
    /// </summary>
    public void StartCounter()
    {
        // 600,000,000 ticks equal one minute (100 ns ticks).
        double elapsed = (DateTime.Now.Ticks - Convert.ToInt64(GameController.instance.rewardTempTime)) / 600000000d;
        StopAllCoroutines();
        StartCoroutine(Counter((waitMinutes - (float)elapsed) * 60f));
    }

    IEnumerator Counter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        ShowOffer();
    }

    void ShowOffer()
    {
        int level = GameController.instance.playerAdShown + 1;
        offerAmount = level * rewardPerLevel;

        GameObject popUpObject = Instantiate(popUp, popUpParent.transform.position, popUp.transform.rotation);
        popUpObject.transform.SetParent(popUpParent.transform);
        popUpObject.transform.localScale = Vector3.one;
        popUpObject.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        PopUp pop = popUpObject.GetComponent<PopUp>();
        pop.Message = "Watch a video to earn a reward ?";
        pop.ad.SetActive(true);
        pop.adLevelText.text = "LEVEL " + level.ToString();
        pop.adAmountText.text = "$ " + offerAmount.ToString("N0");
        pop.resetListeners();
        pop.yesButtonClicked += WatchVideo;
        pop.noButtonClicked += RestartCounter;
    }

    void WatchVideo()
    {
        if (Advertisement.IsReady(placementId))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show(placementId, options);
        }
        else
        {
            RestartCounter();
        }
    }

    /// <summary>
    /// Only a finished video pays; it also restarts the wait from now.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            GameController gc = GameController.instance;
            gc.playerMoney += offerAmount;
            gc.totalmoneyEarned += offerAmount;
            gc.playerAdShown++;
            gc.rewardTempTime = DateTime.Now.Ticks.ToString();
            gc.SavePlayerData();
            gc.SaveStatsData();
            StartCounter();
        }
        else
        {
            RestartCounter();
        }
    }

    /// <summary>
    /// A declined, skipped or failed offer waits the whole time again from now: rewardTempTime is
    /// set and saved, so the wait holds across menu loads and restarts.
    /// </summary>
    void RestartCounter()
    {
        GameController.instance.rewardTempTime = DateTime.Now.Ticks.ToString();
        GameController.instance.SavePlayerData();
        StartCounter();
    }
}
