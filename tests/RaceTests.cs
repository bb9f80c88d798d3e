using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests
{
    internal static CarController Car { get { return GameObject.FindWithTag("Player").GetComponent<CarController>(); } }

    /// <summary>The x of the road pieces laid under GroundParent (the scene's own first piece at 0 left out).</summary>
    internal static float[] Road()
    {
        return GameObject.FindWithTag("GroundParent").transform.Cast<Transform>().Select(t => t.position.x).Where(x => x > 0).OrderBy(x => x).ToArray();
    }

    /// <summary>Taps as a player would: the engine, first gear with the shift pedal, full gas, then a gear up each second to `gear`.</summary>
    internal static string[] Driving(int gear)
    {
        return new[] { "Player StartEngine", "wait 4.5", "Player _shiftPedalValue 1", "Player ShiftUp", "Player _shiftPedalValue 0",
            "Player _gasPedalPosition 1", "wait 3" }
            .Concat(Enumerable.Repeat(new[] { "wait 1", "Player _shiftPedalValue 1", "Player ShiftUp", "Player _shiftPedalValue 0" }, gear - 1).SelectMany(l => l)).ToArray();
    }

    static void Drive(Game g, int gear) { g.Do(Driving(gear)); }

    /// <summary>A quick race from the menu after the tutorial, driven to `gear`, up to its result table.</summary>
    static CarController QuickRace(Game g, int gear)
    {
        PlayerPrefs.SetInt("Tutorial", 0);
        g.Do("MainMenuControl StartQuickRace", "wait 3");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Drive(g, gear);
        g.Wait(25);
        Assert.True(GameObject.FindWithTag("FinishLine").GetComponent<QuickGameFinishLine>().scoreTable.activeSelf);
        return Car;
    }

    static void BackToMenu(Game g)
    {
        g.Do("FinishLine returnMainMenu", "wait 2");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void QuickRaceWinShowsTheTableAndTheMenuGetsTheSavedStats()
    {
        using (var g = new Game())
        {
            PlayerPrefs.SetInt("Tutorial", 0);
            g.Do("MainMenuControl StartQuickRace", "wait 3");
            Assert.Equal(Enumerable.Range(1, 31).Select(i => 16f * i), Road());
            Drive(g, 6);
            // The AI's wheels turn by a little each step, with its speed.
            var ai = GameObject.FindWithTag("AICar").GetComponent<AIController>();
            float angle = ai.frontWheel.localEulerAngles.z;
            g.Wait(0.02f);
            Assert.Equal(angle + ai.speed / 3.6f * 0.001f, ai.frontWheel.localEulerAngles.z, 3);
            g.Wait(25);
            var cc = Car;
            Assert.True(cc.playerFinished && ai.aiFinished && cc.finishTime < ai.finishTime);
            Assert.Equal("You Win $1000 Reward!", g.Text("finishText"));
            Assert.Equal(cc.finishTime.ToString("0.00") + " sec", g.Text("firstPlayerFinishTime"));
            Assert.Equal(ai.finishTime.ToString("0.00") + " sec", g.Text("secondPlayerFinishTime"));
            Assert.Equal(cc.maxSpeed.ToString("0.00") + " km/h", g.Text("firstPlayerMaxSpeed"));
            Assert.True(Camera.main.transform.position.x > 240);
            float time = cc.finishTime, speed = cc.maxSpeed;

            BackToMenu(g);
            Assert.Equal("6,000 $", g.Text("playerMoneyText"));
            Assert.Equal("1", g.Text("quickRaceWins"));
            Assert.Equal("Best Time : " + time.ToString("0.00") + " sec", g.Text("bestTimeHalf"));
            g.Start();
            Assert.Equal(new object[] { 6000, 1, 1, time, speed },
                new object[] { g.gc.playerMoney, g.gc.quickRaceWins, g.gc.quickGamesPlayed, g.gc.bestTimeHalf, g.gc.bestSpeedHalf });
        }
    }

    [Fact]
    public void QuickRace_StartPressedTwiceCountsDownOnce_EasedGasStaysAtThePedal_SkidEndsAtAStandstill()
    {
        using (var g = new Game())
        {
            PlayerPrefs.SetInt("Tutorial", 0);
            g.Do("MainMenuControl StartQuickRace", "wait 3", "Player StartEngine", "wait 2.8", "Player StartEngine");
            var ec = Car.engineControl;
            Assert.False(ec.engineStarted);
            while (!ec.engineStarted) g.Wait(0.02f);
            float started = Time.time;

            // Standing with the engine running: a skid ends at once.
            ec.skidding = true;
            Car.aSource.Play();
            g.Wait(0.1f);
            Assert.False(ec.skidding || Car.aSource.isPlaying);

            // The second press started nothing more: the engine idles and the countdown ran once.
            g.Wait(8);
            Assert.InRange(ec.rpm, ec.rpmIdleLine - 50, ec.rpmIdleLine + 50);
            Assert.Equal(started + 4, Car.startTime, 1);

            // Gas eased from full to half: the pedal's value comes down to half and stays there.
            g.Do("Player _gasPedalPosition 1", "wait 2", "Player _gasPedalPosition 0.5");
            float lowest = 1;
            for (int i = 0; i < 100; i++) { g.Wait(0.02f); lowest = System.Math.Min(lowest, ec.gasPedalValue); }
            Assert.Equal(0.5, lowest, 3);
        }
    }

    [Fact]
    public void QuickRace_WinPaysByDifficulty_LossAndDrawPayNothing_BestTimeAndSpeedKeptOrBeaten()
    {
        using (var g = new Game())
        {
            g.Do("MainMenuControl changeQuickRaceDiff 1");
            var cc = QuickRace(g, 6);
            Assert.Equal("You Win $3000 Reward!", g.Text("finishText"));
            Assert.Equal(8000, g.gc.playerMoney);
            float best = cc.finishTime, top = cc.maxSpeed;
            BackToMenu(g);

            // First gear only against the pro AI: lost, slower and lower, so both records stay.
            g.Do("MainMenuControl changeQuickRaceDiff 2");
            cc = QuickRace(g, 1);
            Assert.Equal("You Lost!", g.Text("finishText"));
            Assert.Equal("AI", g.Text("firstPlayerName"));
            Assert.Equal(cc.finishTime.ToString("0.00") + " sec", g.Text("secondPlayerFinishTime"));
            Assert.True(cc.finishTime > best && cc.maxSpeed < top);
            Assert.Equal(new object[] { 8000, best, top }, new object[] { g.gc.playerMoney, g.gc.bestTimeHalf, g.gc.bestSpeedHalf });
            BackToMenu(g);

            // A dead heat: a second after the start both cars are put just before the line, so they cross it in the same frame.
            PlayerPrefs.SetInt("Tutorial", 0);
            g.Do("MainMenuControl StartQuickRace", "wait 3");
            Drive(g, 1);
            g.Wait(1.5f);
            var ai = GameObject.FindWithTag("AICar");
            Assert.True(Car.gameStarted);
            ai.transform.position = Car.transform.position = new Vector3(249.99f, 0, 0);
            g.Wait(25);
            Assert.Equal("Draw!", g.Text("finishText"));
            Assert.Equal(Car.finishTime, ai.GetComponent<AIController>().finishTime);
            Assert.Equal(new object[] { 8000, 1, 1, 1, 3, Car.finishTime, top },
                new object[] { g.gc.playerMoney, g.gc.quickRaceWins, g.gc.quickRaceLosts, g.gc.quickRaceDraws, g.gc.quickGamesPlayed, g.gc.bestTimeHalf, g.gc.bestSpeedHalf });
        }
    }

    [Fact]
    public void QuickRace_FullLengthProRace_RoadTo816_FinishAt500_Pays5000_KeepsTheFullBests()
    {
        using (var g = new Game())
        {
            g.Do("MainMenuControl changeQuickRaceMode 1", "MainMenuControl changeQuickRaceDiff 2");
            var cc = QuickRace(g, 6);
            Assert.Equal(Enumerable.Range(1, 51).Select(i => 16f * i), Road());
            Assert.Equal(500, GameObject.FindWithTag("FinishLine").transform.position.x);
            Assert.Equal("You Win $5000 Reward!", g.Text("finishText"));
            Assert.True(cc.transform.position.x > 500);
            Assert.Equal(new object[] { 10000, cc.finishTime, cc.maxSpeed, 0f },
                new object[] { g.gc.playerMoney, g.gc.bestTimeFull, g.gc.bestSpeedFull, g.gc.bestTimeHalf });
        }
    }
}
