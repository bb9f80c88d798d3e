/*
 * Ends an online race when the local player's car crosses the finish trigger. It stops the car and
 * waits a few seconds for OnlineMultiManager to report that the opponent finished. It then picks
 * win, loss or draw from the two finish times, updates GameController's counters, money and best
 * half-race records, and shows the score table. The Player*UI methods fill the two table rows so
 * the faster racer is listed first. returnMainMenu saves data and leaves, but only once the car
 * has nearly stopped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class OnlineGameFinishLine : MonoBehaviour
{
    public CarController cc;
    public GameController gc;

    public OpponentController opc;

    public GameObject scoreTable;
    public Text firstPlayerName, secondPlayerName;

    //total game finish time
    public Text firstPlayerFinishTime, secondPlayerFinishTime;

    //max speed reached
    public Text firstPlayerMaxSpeed, secondPlayerMaxSpeed;
    //finish text
    public Text finishText;

    public bool returningMainMenu;

    public GameObject backButton;



    // Use this for initialization
    void Start()
    {
        gc = GameController.instance;
        returningMainMenu = false;

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {

        // Only a collider tagged Player triggers the finish, and the back button is hidden while
        // results are pending.
        if (other.tag == "Player")
        {
            backButton.SetActive(false);
            other.GetComponent<CarController>().finishGame();

            CheckIfOppenentFinished();
        }
    }

    public void CheckIfOppenentFinished()
    {
        StartCoroutine(CheckIfAllPlayersFinished());
    }

    IEnumerator CheckIfAllPlayersFinished()
    {
        

        int counter = 0;
            // Checks once per second for up to 5 seconds; if the opponent has not finished by
            // then, the local player is declared the winner.
            while (!OnlineMultiManager.Instance.mOppenentFinished && counter < 5)
        {
            counter++;
            yield return new WaitForSeconds(1);
        }


        // traffic problem only checks if oppenent finished
        if (OnlineMultiManager.Instance.mOppenentFinished)
        {
            //both players finished the game
            
            // compare times
            if (cc.finishTime < opc.finishtime && cc.finishTime != 0 && opc.finishtime != 0)
            {
                // A win needs both times nonzero and the local time lower; e.g. 42.30 against
                // 43.10 wins and adds onlineMatchReward to both money totals. If either time is 0,
                // none of the three branches runs and no result text is set.
                PlayerWinUI();
                // player wins
                gc.onlineRaceWins++;
                gc.playerMoney += gc.onlineMatchReward;
                gc.totalmoneyEarned += gc.onlineMatchReward;
            }
            else if (cc.finishTime > opc.finishtime && cc.finishTime != 0 && opc.finishtime != 0)
            {
                PlayerLostUI();
                // player lost
                gc.onlineRaceLosts++;
            }
            else if (cc.finishTime == opc.finishtime && cc.finishTime != 0 && opc.finishtime != 0)
            {
                PlayerDrawUI();
                // draw
                gc.onlineRaceDraws++;
            }
        }
        else
        {
            // th player won since the opponenet couldn't reach finish line
            PlayerWinUI();
            // player wins
            gc.onlineRaceWins++;
            gc.playerMoney += gc.onlineMatchReward;
            gc.totalmoneyEarned += gc.onlineMatchReward;
        }


        // player Highspeed & fastest time
        if (gc.bestTimeHalf == 0)
        {
            // A bestTimeHalf of 0 means no record yet, so the first finish always sets it; after
            // that only a lower time replaces it.
            gc.bestTimeHalf = cc.finishTime;
        }
        else if (cc.finishTime < gc.bestTimeHalf)
        {
            gc.bestTimeHalf = cc.finishTime;
        }
        if (cc.maxSpeed > gc.bestSpeedHalf)
        {
            gc.bestSpeedHalf = cc.maxSpeed;
        }


        // These counters and RaceStateFinished run for every outcome, before the table is
        // revealed.
        gc.returningPlayer++;
        gc.onlineGamesPlayed++;
        OnlineMultiManager.Instance.RaceStateFinished();

        scoreTable.SetActive(true);
    }

    /// <summary>
    /// The local player goes in the first row, with an empty name shown as Player; the opponent's
    /// name is used as received.
    /// </summary>
    void PlayerWinUI()
    {

        if (gc.playerName == string.Empty)
        {
            firstPlayerName.text = "Player";
        }
        else
        {
            firstPlayerName.text = gc.playerName;
        }

        firstPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
        firstPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";

        //other player UI
        secondPlayerName.text = gc.otherPlayerName;
        secondPlayerFinishTime.text = opc.finishtime.ToString("0.00") + " sec";
        secondPlayerMaxSpeed.text = opc.maxSpeed.ToString("0.00") + " km/h";

        finishText.text = "You Win $ " + gc.onlineMatchReward + " Reward!";
    }

    /// <summary>
    /// Mirror of PlayerWinUI: the opponent takes the first row and the local player the second.
    /// </summary>
    public void PlayerLostUI()
    {
        //player UI
        if (gc.playerName != string.Empty)
        {
            secondPlayerName.text = gc.playerName;
        }
        else
        {
            secondPlayerName.text = "Player";
        }

        secondPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
        secondPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";

        //other player UI
        firstPlayerName.text = gc.otherPlayerName;
        firstPlayerFinishTime.text = opc.finishtime.ToString("0.00") + " sec";
        firstPlayerMaxSpeed.text = opc.maxSpeed.ToString("0.00") + " km/h";

        
        finishText.text = "You Lost!";
    }

    void PlayerDrawUI()
    {

        if (gc.playerName == string.Empty)
        {
            firstPlayerName.text = "Player";
        }
        else
        {
            firstPlayerName.text = gc.playerName;
        }

        firstPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
        firstPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";

        //other player UI
        secondPlayerName.text = gc.otherPlayerName;
        secondPlayerFinishTime.text = opc.finishtime.ToString("0.00") + " sec";
        secondPlayerMaxSpeed.text = opc.maxSpeed.ToString("0.00") + " km/h";

        finishText.text = "Draw!";
    }



    /// <summary>
    /// The sound plays on every press, but leaving happens only when the car is below 30 speed and
    /// no return is already under way, and data is saved first.
    /// </summary>
    public void returnMainMenu()
    {
        gc.GetComponent<AudioSource>().Play();

        if (cc.speed < 30f && !returningMainMenu)
        {
            returningMainMenu = true;
            gc.SavePlayerData();
            gc.SaveStatsData();
            gc.returnMainMenu(string.Empty);
        }
    }


}
