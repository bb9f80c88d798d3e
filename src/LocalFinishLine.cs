/*
 * Runs the end of a local (Nearby) race when the player's car enters this 2D trigger, then shows
 * the score table. A coroutine waits for the opponent's finish flag from NearbyManager, then
 * compares the two finish times. It fills the two score rows with the winner on top, and updates
 * the shared GameController's counters, money and best half-length time and speed. It then tells
 * NearbyManager the race is finished. returnMainMenu saves player and stats data before leaving
 * the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalFinishLine : MonoBehaviour {

	public CarController cc;
	public GameController gc;
	public OpponentController opc;
	public GameObject scoreTable;
	public Text firstPlayerName;
	public Text secondPlayerName;
	public Text firstPlayerFinishTime;
	public Text secondPlayerFinishTime;
	public Text firstPlayerMaxSpeed;
	public Text secondPlayerMaxSpeed;
	public Text finishText;
	/// <summary>
	/// Set the first time returnMainMenu gets past its checks, so later calls neither save again
	/// nor leave again. Start clears it.
	/// </summary>
	public bool returningMainMenu;
	public GameObject backButton;


	void Start () {

		// Any GameController assigned in the inspector is replaced by the shared instance, which
		// receives all result counters and money below.
		gc = GameController.instance;

		returningMainMenu = false;

	}

	
	
	void Update () {
	
	}

	void OnTriggerEnter2D(Collider2D other){

		if(other.tag == "Player"){

			backButton.SetActive(false);

			other.GetComponent<CarController>().finishGame();

			CheckIfOppenentFinished();

		}

	}

	public void CheckIfOppenentFinished(){

		StartCoroutine(CheckIfAllPlayersFinished());
		
	}

	IEnumerator CheckIfAllPlayersFinished(){
		
		int counter = 0;
		
		// Polls once per second, at most five times. If the flag never arrives, counter reaches 5
		// after about five seconds and the loop ends.
		while(!NearbyManager.instance.mOppenentFinished && counter < 5){
			counter++;
			yield return new WaitForSeconds(1.0f);
		}

		// If the opponent's flag is still unset after the wait, the else branch scores the race as
		// a win and pays the full reward.
		if(NearbyManager.instance.mOppenentFinished){
			
			// Each branch needs both times to be non-zero. If either is 0, no branch runs: the
			// score texts are left as they were and no result is counted, yet the best-time and
			// game counters below still change.
			if(cc.finishTime < opc.finishtime && cc.finishTime != 0 && opc.finishtime != 0){
				
				// player won
				PlayerWinUI();
				
				// record stats
				gc.lanRaceWins++;
				
				// give money
				gc.playerMoney += gc.offlineMatchReward;
				gc.totalmoneyEarned += gc.offlineMatchReward;
				
			}else if(cc.finishTime  > opc.finishtime && cc.finishTime != 0 && opc.finishtime != 0){
				
				// player lost
				PlayerLostUI();
				
				// record states
				gc.lanRaceLosts++;
				
			}else if(cc.finishTime == opc.finishtime && cc.finishTime != 0 && opc.finishtime != 0){
				
				// draw
				PlayerDrawUI();
				
				// record stats
				gc.lanRaceDraws++;
				
			}
			
		}else{
			
			// player won
			PlayerWinUI();
			
			// record stats
			gc.lanRaceWins++;
			
			// give money
			gc.playerMoney += gc.offlineMatchReward;
			gc.totalmoneyEarned += gc.offlineMatchReward;
		}
		
		
		// record data to game controller
		
		if(gc.bestTimeHalf == 0){
			// A stored best of 0 counts as "no time yet", so the first finish always sets it. For
			// example, best 0 and finish 42.5 gives 42.5, then a later 40.1 replaces it.
			gc.bestTimeHalf = cc.finishTime;
		}else if(cc.finishTime < gc.bestTimeHalf){
			gc.bestTimeHalf = cc.finishTime;
		}
		
		// Best speed only rises. A maxSpeed of 180 over a stored 175 replaces it, and 170 leaves
		// it unchanged.
		if(cc.maxSpeed > gc.bestSpeedHalf){
			gc.bestSpeedHalf = cc.maxSpeed;
		}
		
		gc.returningPlayer++;
		gc.lanGamesPlayed++;
		
		
		// disconnect & show scoretable UI
		NearbyManager.instance.RaceStateFinished();
		scoreTable.SetActive(true);
		
		
	}

	/// <summary>
	/// Puts the local player in the first row and the opponent in the second. A blank name shows as
	/// "Player". The reward figure in the message is the value added to money.
	/// </summary>
	void PlayerWinUI(){
		
		if(gc.playerName == string.Empty){
			firstPlayerName.text = "Player";
		}else{
			firstPlayerName.text = gc.playerName;
		}

		firstPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
		firstPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";
		
		secondPlayerName.text = gc.otherPlayerName;
		secondPlayerFinishTime.text = opc.finishtime.ToString("0.00") + " sec";
		secondPlayerMaxSpeed.text = opc.maxSpeed.ToString("0.00") + " km/h";

		finishText.text = "You Win $" + gc.offlineMatchReward.ToString() + " Reward!";

	}
	
	/// <summary>
	/// Swaps the rows from PlayerWinUI, so the opponent, as winner, takes the first row.
	/// </summary>
	public void PlayerLostUI(){

		if(gc.playerName != string.Empty){
			secondPlayerName.text = gc.playerName;
		}else{
			secondPlayerName.text = "Player";
		}
		
		secondPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
		secondPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";
		
		firstPlayerName.text = gc.otherPlayerName;
		firstPlayerFinishTime.text = opc.finishtime.ToString("0.00") + " sec";
		firstPlayerMaxSpeed.text = opc.maxSpeed.ToString("0.00") + " km/h";
		
		finishText.text = "You Lost!";
		
	}
	
	void PlayerDrawUI(){
		
		if(gc.playerName == string.Empty){
			firstPlayerName.text = "Player";
		}else{
			firstPlayerName.text = gc.playerName;
		}
		
		firstPlayerFinishTime.text = cc.finishTime.ToString("0.00") + " sec";
		firstPlayerMaxSpeed.text = cc.maxSpeed.ToString("0.00") + " km/h";
		
		secondPlayerName.text = gc.otherPlayerName;
		secondPlayerFinishTime.text = opc.finishtime.ToString("0.00") + " sec";
		secondPlayerMaxSpeed.text = opc.maxSpeed.ToString("0.00") + " km/h";
		
		finishText.text = "Draw!";
		
	}

	public void returnMainMenu(){

		gc.transform.GetComponent<AudioSource>().Play();

		// The click sound plays on every call, but saving and leaving happen only once, and only
		// while the car's speed is under 30.
		if(!returningMainMenu && cc.speed < 30){

			returningMainMenu = true;

			// save player name
			gc.SavePlayerData();		
			// save stats
			gc.SaveStatsData();
			
			gc.returnMainMenu(string.Empty);

		}

	}

}
