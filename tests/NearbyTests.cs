/*
 * Plays nearby races between this game, as Alice, and an Opponent, as Bob, and checks results,
 * money, counters and messages on both sides. Meet names both players, has Alice host and Bob
 * search, and then runs both until the nearby race scene (build index 3) is active or a given
 * condition holds. Scene reads the active build index, so 0 means the menu. Bob's screen is read
 * with Ask, so both views of a race can be compared field by field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NearbyTests
{
    static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

    /// <summary>Alice (this game) hosts a nearby race, Bob (the opponent, named so) finds it.</summary>
    static void Meet(Opponent bob, string bobsName, System.Func<bool> until = null)
    {
        Opponent.Play("playerNameText text Alice", "MainMenuControl SetPlayerName", "MainMenuControl HostOfflineGame");
        bob.Do("playerNameText text " + bobsName, "MainMenuControl SetPlayerName", "MainMenuControl FindOfflineGame");
        // Live gets a limit of 12 and a stop condition, which by default is reaching scene 3.
        Opponent.Live(12, until ?? (() => Scene == 3));
    }

    [Fact]
    public void NearbyRace_HostAndFinder_PayTheFee_TheFasterIsPaid7500()
    {
        using (var g = new Game())
        using (var bob = new Opponent(g, ""))
        {
            Meet(bob, "Bob");
            Assert.Equal(3, Scene);
            Opponent.Live(1);
            // Bob gets Driving(3) and Alice Driving(6), and the asserts below expect Alice to
            // finish first. Live stops early once the score table shows.
            bob.Do(RaceTests.Driving(3));
            Opponent.Play(RaceTests.Driving(6));
            var line = GameObject.FindWithTag("FinishLine").GetComponent<LocalFinishLine>();
            Opponent.Live(20, () => line.scoreTable.activeSelf);

            Assert.Equal("You Win $7500 Reward!", g.Text("finishText"));
            // The opponent's wheels turn by a little each step, with its speed.
            var opc = Object.FindObjectOfType<OpponentController>();
            float angle = opc.frontWheel.localEulerAngles.z;
            g.Wait(0.02f);
            // For example, a speed of 36 adds 36 / 3.6 * 0.001 = 0.01 to the wheel's z angle in
            // one 0.02 s step, compared to three decimals.
            Assert.Equal(angle + opc.speed / 3.6f * 0.001f, opc.frontWheel.localEulerAngles.z, 3);
            Assert.Equal(new[] { "Alice", "Bob" }, new[] { g.Text("firstPlayerName"), g.Text("secondPlayerName") });
            // The starting 5000, less a fee of 1000, plus the 7500 prize gives 11500. Bob keeps
            // 5000 - 1000 = 4000.
            Assert.Equal(11500, g.gc.playerMoney);
            // One more second lets Bob's finish screen catch up before its texts are read.
            Opponent.Live(1);
            Assert.Equal("You Lost!", bob.Ask("finishText", "text"));
            Assert.Equal(new[] { "Alice", "Bob" }, new[] { bob.Ask("firstPlayerName", "text"), bob.Ask("secondPlayerName", "text") });
            Assert.Equal(g.Text("firstPlayerFinishTime"), bob.Ask("firstPlayerFinishTime", "text"));
            Assert.Equal(g.Text("secondPlayerFinishTime"), bob.Ask("secondPlayerFinishTime", "text"));
            Assert.Equal("4000", bob.Ask("GameController", "playerMoney"));

            Opponent.Play("FinishLine returnMainMenu", "wait 2");
            Assert.Equal(0, Scene);
            // A search after the hosted race times out as a search: discovery stops, not advertising.
            string log = g.Log(() => g.Do("MainMenuControl FindOfflineGame", "wait 8"));
            Assert.DoesNotContain("Stoping Advertisment", log);
            Assert.Equal("No Players Found!", g.Text("warningText"));
            g.Start();
            // After Start, the money and one win out of one game played must have been kept.
            Assert.Equal(new[] { 11500, 1, 1 }, new[] { g.gc.playerMoney, g.gc.lanRaceWins, g.gc.lanGamesPlayed });
        }
    }

    [Fact]
    public void Nearby_LeavingMidRaceIsALossAndAGamePlayed_BackInTheMenu_TheOtherIsToldSo()
    {
        using (var g = new Game())
        using (var bob = new Opponent(g, ""))
        {
            Meet(bob, "Bob");
            Assert.Equal(3, Scene);
            Opponent.Live(1);
            bob.Do(RaceTests.Driving(1));
            Opponent.Play(RaceTests.Driving(1));
            Assert.True(RaceTests.Car.gameStarted);
            Opponent.Play("backButton leaveTheGame", "wait 2");

            Assert.Equal(0, Scene);
            // Leaving mid-race counts a loss and a game with no win, and the 1000 fee is gone
            // (5000 - 1000 = 4000). Both counts must hold after Start.
            Assert.Equal(new[] { 1, 1, 0, 4000 }, new[] { g.gc.lanRaceLosts, g.gc.lanGamesPlayed, g.gc.lanRaceWins, g.gc.playerMoney });
            g.Start();
            Assert.Equal(new[] { 1, 1 }, new[] { g.gc.lanRaceLosts, g.gc.lanGamesPlayed });
            Assert.Equal("Other player left the game...", bob.Ask("warningText", "text"));
        }
    }

    [Fact]
    public void Nearby_LeavingWhileWaitingForTheOpponentCountsNothing()
    {
        using (var g = new Game())
        {
            // With no opponent, the race is entered directly with otherPlayerInfoFinished set.
            // Leaving while waiting must count nothing and take no fee.
            g.gc.otherPlayerInfoFinished = true;
            g.Do("GameController StartLocalRace", "wait 3", "backButton leaveTheGame", "wait 2");
            Assert.Equal(0, Scene);
            Assert.Equal(new[] { 0, 0, 5000 }, new[] { g.gc.lanRaceLosts, g.gc.lanGamesPlayed, g.gc.playerMoney });
        }
    }

    [Fact]
    public void Nearby_HandshakeRejectsABadPayload_NoRaceNoFee()
    {
        using (var g = new Game())
        using (var bob = new Opponent(g, ""))
        {
            // A ';' in the finder's name shifts the fields of its car info: the host cannot read it.
            string log = g.Log(() => Meet(bob, "B;ob", () => !NearbyManager.instance.hosting));
            Opponent.Live(0.5f);
            Assert.Equal(0, Scene);
            Assert.Contains("Received connection request", log);
            // The host never gets the other player's info, so no race starts and the money stays
            // at 5000.
            Assert.False(g.gc.otherPlayerInfoFinished);
            Assert.Equal("No Players Found!", g.Text("warningText"));
            Assert.Equal(5000, g.gc.playerMoney);
        }
    }
}
