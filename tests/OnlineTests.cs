/*
 * Plays online races between this game, as Alice, and an Opponent, as Bob, both signed in through
 * the names passed to Game and Opponent. Names types and saves both player names; Alice's commands
 * go through Host.Do and Bob's through bob.Do. The tests reach the online race scene (build index
 * 2) by quick match or by invitation, then check the finish screens, the money and the saved
 * counters. A last test checks the fee check and cancelling a search.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OnlineTests
{
    static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

    /// <summary>Alice (this game) and Bob (the opponent) name themselves; both are signed in from the start.</summary>
    static void Names(Opponent bob)
    {
        Host.Do("playerNameText text Alice");
        Host.Do("MainMenuControl SetPlayerName");
        bob.Do("playerNameText text Bob", "MainMenuControl SetPlayerName");
    }

    [Fact]
    public void QuickMatchOnlineRace_BothPayTheFee_TheFasterIsPaid15000()
    {
        using (var g = new Game("alice"))
        using (var bob = new Opponent(g, "bob"))
        {
            Names(bob);
            // Both open the online menu and search, and Live runs both until scene 2 loads or 20
            // passes.
            Opponent.Play("MainMenuControl OpenOnlineMenu", "MainMenuControl FindOnlineOpponent");
            bob.Do("MainMenuControl OpenOnlineMenu", "MainMenuControl FindOnlineOpponent");
            Opponent.Live(20, () => Scene == 2);
            Assert.Equal(2, Scene);
            Opponent.Live(1);
            bob.Do(RaceTests.Driving(3));
            Opponent.Play(RaceTests.Driving(6));
            var line = GameObject.FindWithTag("FinishLine").GetComponent<OnlineGameFinishLine>();
            Opponent.Live(20, () => line.scoreTable.activeSelf);

            Assert.Equal("You Win $ 15000 Reward!", g.Text("finishText"));
            Assert.Equal(new[] { "Alice", "Bob" }, new[] { g.Text("firstPlayerName"), g.Text("secondPlayerName") });
            // 5000 - 5000 fee + 15000 prize = 15000 for Alice. Bob paid the fee and won nothing,
            // so he has 0.
            Assert.Equal(15000, g.gc.playerMoney);
            Opponent.Live(1);
            Assert.Equal("You Lost!", bob.Ask("finishText", "text"));
            Assert.Equal(new[] { "Alice", "Bob" }, new[] { bob.Ask("firstPlayerName", "text"), bob.Ask("secondPlayerName", "text") });
            Assert.Equal(g.Text("firstPlayerFinishTime"), bob.Ask("firstPlayerFinishTime", "text"));
            Assert.Equal(g.Text("secondPlayerFinishTime"), bob.Ask("secondPlayerFinishTime", "text"));
            Assert.Equal("0", bob.Ask("GameController", "playerMoney"));

            Opponent.Play("FinishLine returnMainMenu", "wait 2");
            Assert.Equal(0, Scene);
            g.Start();
            // After Start, the money and one win out of one online game must have been kept.
            Assert.Equal(new[] { 15000, 1, 1 }, new[] { g.gc.playerMoney, g.gc.onlineRaceWins, g.gc.onlineGamesPlayed });
        }
    }

    [Fact]
    public void Online_InvitedThroughTheInbox_TheOpponentLeavesMidRace_PaysTheWinner()
    {
        using (var g = new Game("alice"))
        using (var bob = new Opponent(g, "bob"))
        {
            Names(bob);
            bob.Do("MainMenuControl OpenOnlineMenu");
            // Alice waits 0.5 before inviting. Bob then waits up to 5 for the invitation line in
            // his log, and the incoming label must turn on.
            Opponent.Play("wait 0.5", "MainMenuControl OpenOnlineMenu", "MainMenuControl OpenInviteMenu");
            bob.Until("Play Games: invitation from alice", 5);
            Assert.Equal("True", bob.Ask("incomingText", "enabled"));
            bob.Do("MainMenuControl OpenPendingInviMenu");
            Opponent.Live(20, () => Scene == 2);
            Assert.Equal(2, Scene);
            Opponent.Live(1);
            // Bob starts his engine, waits 9 and leaves while Alice drives. Live runs until Alice
            // is back in the menu.
            bob.Do("Player StartEngine", "wait 9", "backButton leaveTheGame");
            Opponent.Play(RaceTests.Driving(1));
            Assert.True(RaceTests.Car.gameStarted);
            Opponent.Live(10, () => Scene == 0);

            Assert.Equal(0, Scene);
            // The leaver pays the winner: Alice gets 15000 and a win, and Bob gets a loss, a game
            // played and 0 money.
            Assert.Equal(new[] { 15000, 1, 1, 0 }, new[] { g.gc.playerMoney, g.gc.onlineRaceWins, g.gc.onlineGamesPlayed, g.gc.onlineRaceLosts });
            Assert.Equal(new[] { "1", "1", "0" }, new[] { bob.Ask("GameController", "onlineRaceLosts"), bob.Ask("GameController", "onlineGamesPlayed"), bob.Ask("GameController", "playerMoney") });
            Assert.Equal("MainMenuControl", bob.Ask("MainMenuControl", "name"));
        }
    }

    [Fact]
    public void Online_SearchNeedsTheFee_AndBackCancelsIt()
    {
        using (var g = new Game("alice"))
        {
            // 4999 is one short of the 5000 fee, so the search must not start and the state stays
            // Idle.
            g.gc.playerMoney = 4999;
            g.Do("MainMenuControl OpenOnlineMenu", "MainMenuControl FindOnlineOpponent", "wait 1");
            Assert.Equal("Not enough Money!!!", g.Text("warningText"));
            Assert.Equal(OnlineMultiManager.RaceState.Idle, OnlineMultiManager.Instance.mRaceState);

            g.gc.playerMoney = 5000;
            g.Do("MainMenuControl FindOnlineOpponent", "wait 1");
            Assert.Equal(OnlineMultiManager.RaceState.Searching, OnlineMultiManager.Instance.mRaceState);
            // Escape cancels the search back to Idle with a warning, and the 5000 is not taken.
            g.Do("key Escape", "wait 2");
            Assert.Equal(OnlineMultiManager.RaceState.Idle, OnlineMultiManager.Instance.mRaceState);
            Assert.Equal("No players available for now. Please try again...", g.Text("warningText"));
            Assert.Equal(5000, g.gc.playerMoney);
        }
    }
}
