/*
 * Runs the end of a quick race against the AI. The trigger tells each car that it has crossed the
 * line, and a coroutine polls once per second until both cars have finished. It then compares
 * finish times, shows the score table, pays the win reward by difficulty, and updates
 * GameController's win, loss, draw, best time and best speed stats. returnMainMenu saves that data
 * and leaves the race.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuickGameFinishLine : MonoBehaviour {

    public CarController cc;
    public AIController aic;

    public GameController gc;

    public GameObject scoreTable;
    public Text firstPlayerName;
    public Text secondPlayerName;
    public Text firstPlayerFinishTime;
    public Text secondPlayerFinishTime;
    public Text firstPlayerMaxSpeed;
    public Text secondPlayerMaxSpeed;
    public Text finishText;

    public bool returningMainMenu;
    public GameObject backButton;

    // Use this for initialization
    void Start () {
        cc.finishTime = 100f;
        gc = GameController.instance;
        returningMainMenu = false;

        StartCoroutine(CheckIfGameFinished());
	}

    private void OnTriggerEnter2D(Collider2D other)
    {
        // The back button is hidden on any trigger entry, whatever the tag of the collider.
        backButton.SetActive(false);
        if (other.tag == "Player")
        {
            other.GetComponent<CarController>().finishGame();

        }
        else if (other.tag == "AICar")
        {
            other.GetComponent<AIController>().finishGame();
        }
    }

    IEnumerator CheckIfGameFinished()
    {
        while (true)
        {
            if (cc.gameStarted)
            {
                break;
            }
            yield return new WaitForSeconds(1f);
        }
        // The AI car is looked up only after the race starts, so it must exist and carry the AICar
        // tag by then.
        aic = GameObject.FindGameObjectWithTag("AICar").GetComponent<AIController>();
        while (true)
        {
            if (cc.playerFinished || aic.aiFinished)
            {
                break;
            }
            yield return new WaitForSeconds(1f);
        }
        // Whichever car finished first, the loop below waits for the other one; with one-second
        // polling, results can appear up to about a second late.
        if (cc.playerFinished)
        {
            while (true)
            {
                if (aic.aiFinished)
                {
                    break;
                }
                yield return new WaitForSeconds(1f);
            }

        }
        else if (aic.aiFinished)
        {
            while (true)
            {
                if (cc.playerFinished)
                {
                    break;
                }
                yield return new WaitForSeconds(1f);
            }
        }
        // The lower finish time wins, and equal times count as a draw.
        if (cc.finishTime < aic.finishTime)
        {
            PlayerWinUI();

            // Difficulties 0, 1 and 2 add the easy, normal and hard rewards to both current money
            // and total earned; any other value pays nothing and leaves finishText unchanged.
            switch (gc.quickRaceDifficulty)
            {
                case 0:
                    gc.playerMoney += gc.quickeasyReward;
                    gc.totalmoneyEarned += gc.quickeasyReward;
                    finishText.text = "You Win $" + gc.quickeasyReward.ToString() + " Reward!";
                    break;
                case 1:
                    gc.playerMoney += gc.quicknormalReward;
                    gc.totalmoneyEarned += gc.quicknormalReward;
                    finishText.text = "You Win $" + gc.quicknormalReward.ToString() + " Reward!";
                    break;
                case 2:
                    gc.playerMoney += gc.quickhardReward;
                    gc.totalmoneyEarned += gc.quickhardReward;
                    finishText.text = "You Win $" + gc.quickhardReward.ToString() + " Reward!";
                    break;
            }
            gc.quickRaceWins++;
        }
        else if(cc.finishTime > aic.finishTime)
        {
            PlayerLostUI();
            gc.quickRaceLosts++;
        }
        else
        {
            PlayerDrawUI();
            gc.quickRaceDraws++;
        }
        // Best records are updated on every result, win or not. Mode 0 updates the half race
        // records, mode 1 the full race ones, and any other mode neither.
        switch (gc.quickRaceMode)
        {
            case 0:
                // A best time of 0 means none yet, so the first finish is stored; after that only
                // a faster one replaces it, e.g. 12.5 over 13.1.
                if (gc.bestTimeHalf == 0f)
                {
                    gc.bestTimeHalf = cc.finishTime;
                }
                else
                {
                    if(cc.finishTime < gc.bestTimeHalf)
                    {
                        gc.bestTimeHalf = cc.finishTime;
                    }
                }
                if (cc.maxSpeed > gc.bestSpeedHalf)
                {
                    gc.bestSpeedHalf = cc.maxSpeed;
                }
                break;
            case 1:
                if (gc.bestTimeFull == 0f)
                {
                    gc.bestTimeFull = cc.finishTime;
                }
                else
                {
                    if (cc.finishTime < gc.bestTimeFull)
                    {
                        gc.bestTimeFull = cc.finishTime;
                    }
                }
                if (cc.maxSpeed > gc.bestSpeedFull)
                {
                    gc.bestSpeedFull = cc.maxSpeed;
                }
                break;
        }
        gc.quickGamesPlayed++;
        gc.returningPlayer++;
        // This coroutine does not save the updated counters; returnMainMenu calls the save
        // methods.
        scoreTable.SetActive(true);

    }

    void PlayerWinUI()
    {
        // The winner is written to the first row, and an empty name is shown as Player.
        if(gc.playerName ==string.Empty)
        {
            firstPlayerName.text = "Player";
        }
        else
        {
            firstPlayerName.text = gc.playerName;
        }
        firstPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
        firstPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";
        secondPlayerName.text = "AI";
        secondPlayerFinishTime.text = aic.finishTime.ToString("0.00") + " sec";
        secondPlayerMaxSpeed.text = aic.maxSpeed.ToString("0.00") + " km/h";
    }
    void PlayerLostUI()
    {
        // On a loss the AI takes the first row and the player the second.
        if(gc.playerName != string.Empty)
        {
            secondPlayerName.text = gc.playerName;
        }
        else
        {
            secondPlayerName.text = "Player";
        }
        secondPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
        secondPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";
        firstPlayerName.text = "AI";
        firstPlayerFinishTime.text = aic.finishTime.ToString("0.00") + " sec";
        firstPlayerMaxSpeed.text = aic.maxSpeed.ToString("0.00") + " km/h";

        finishText.text = "You Lost!";
    }

    void PlayerDrawUI()
    {
        // A draw lists the player first.
        if (gc.playerName != string.Empty)
        {
            firstPlayerName.text = gc.playerName;
        }
        else
        {
            firstPlayerName.text = "Player";
        }
        firstPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
        firstPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";
        secondPlayerName.text = "AI";
        secondPlayerFinishTime.text = aic.finishTime.ToString("0.00") + " sec";
        secondPlayerMaxSpeed.text = aic.maxSpeed.ToString("0.00") + " km/h";

        finishText.text = "Draw!";
    }

    public void returnMainMenu()
    {
        // The click sound plays on every call, even when the return is refused.
        gc.transform.GetComponent<AudioSource>().Play();
        if (!returningMainMenu)
        {
            // Leaving is allowed only below speed 30, and the returningMainMenu flag makes the
            // saves and the return happen at most once.
            if (cc.speed < 30)
            {
                returningMainMenu = true;
                gc.SavePlayerData();
                gc.SaveStatsData();
                gc.returnMainMenu(string.Empty);
            }
        }
    }
}
