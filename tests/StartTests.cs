/*
 * Checks a fresh start: four save files are written, the tutorial flag is set, the starting
 * balance is shown and camera audio plays; then checks that a restart keeps a saved balance.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartMakesTheSaveAndLaterStartsLoadIt()
    {
        using (var g = new Game())
        {
            Assert.Equal(5000, g.gc.playerMoney);
            foreach (var f in new[] { "playerData.dat", "settingsData.dat", "playerStatsData.dat", "achievementData.dat" })
                Assert.True(File.Exists(Path.Combine(g.save, f)), f);
            Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
            Assert.Equal("5,000 $", g.Text("playerMoneyText"));
            Assert.True(Camera.main.GetComponent<AudioSource>().isPlaying);

            // Saving 1234 before restarting shows that the restart loads the file instead of
            // resetting to 5000.
            g.gc.playerMoney = 1234;
            g.gc.SavePlayerData();
            g.Start();
            Assert.Equal(1234, g.gc.playerMoney);
        }
    }
}
