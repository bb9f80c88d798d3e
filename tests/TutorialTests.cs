/*
 * Drives a first quick race through the tutorial hints by sending commands and waiting between
 * them. It checks that the race stays unstarted until the upshift step is done and that the
 * tutorial flag then clears. A second race after that shows no hints.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    [Fact]
    public void FirstQuickRaceLeadsThroughTheTutorial_TheNextCountsDownOnceTheEngineRuns()
    {
        using (var g = new Game())
        {
            g.Do("MainMenuControl StartQuickRace", "wait 3");
            var hint = GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().hintText;
            Assert.Equal("Start the engine", g.Text("hintText"));
            g.Do("Player StartEngine", "wait 6");
            Assert.Equal("Press the gas pedal", g.Text("hintText"));
            g.Do("Player _gasPedalPosition 1", "Player checkTutorialGas");
            Assert.Equal("Press the shift pedal and shift up", g.Text("hintText"));
            // Waiting four seconds without shifting shows that the race stays blocked on the shift
            // step.
            g.Wait(4);
            Assert.False(RaceTests.Car.gameStarted);
            g.Do("Player _shiftPedalValue 1", "Player ShiftUp", "Player _shiftPedalValue 0", "wait 3.2");
            Assert.False(hint.gameObject.activeSelf);
            Assert.True(RaceTests.Car.gameStarted);
            Assert.Equal(0, PlayerPrefs.GetInt("Tutorial"));

            // After the restart the flag is 0, so a race starts once the engine runs and the wait
            // ends, with no hint shown.
            g.Start();
            g.Do("MainMenuControl StartQuickRace", "wait 3", "Player StartEngine", "wait 7.5");
            Assert.True(RaceTests.Car.gameStarted);
            Assert.False(GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().hintText.gameObject.activeSelf);
        }
    }
}
