/*
 * Checks achievements, daily rewards, leaderboards and the timed reward offer by seeding saved
 * data, calling Start, then working the menus. Ago turns "minutes ago" into a DateTime tick string
 * like the saved time fields, so tests can place a saved time in the past or, with a negative
 * value, in the future. Loyal picks the one achievement whose tier index is below 3, and Day picks
 * the daily reward panel. Money checks start from 5000, the balance a fresh game has.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RewardTests
{
    /// <summary>
    /// A negative minutes value moves the time forward, so Ago(-300) is five hours from now.
    /// </summary>
    static string Ago(int minutes) { return DateTime.Now.AddMinutes(-minutes).Ticks.ToString(); }
    /// <summary>
    /// Single requires exactly one achievement with achIndex below 3, the one whose tiers the tests
    /// climb.
    /// </summary>
    static AchievementPrefab Loyal() { return Object.FindObjectsOfType<AchievementPrefab>().Single(a => a.achIndex < 3); }
    static DailyRewardPrefab Day() { return Object.FindObjectOfType<DailyRewardPrefab>(); }

    [Fact]
    public void ProgressUnlocksATier_ClaimPays_SyncsToPlayGames()
    {
        using (var g = new Game("alice"))
        {
            // The stat is saved with SaveStatsData before Start so the menu reads it. A value of
            // 12 unlocks only the first tier.
            g.gc.returningPlayer = 12;
            g.gc.SaveStatsData();
            g.Start();
            var m = g.gc.mainMenuControl;
            Assert.True(m.achievementUI.interactable);
            Assert.True(m.achievementsMenu.GetComponent<Animator>().GetBool("HasEvent"));
            g.Do("MainMenuControl AchievementMenuClicked", "wait 0.1");
            Assert.Equal(9, Object.FindObjectsOfType<AchievementPrefab>().Length);
            Assert.True(Loyal().achButton.interactable);
            Assert.Equal("$ 5000", Loyal().achButtonText.text);
            g.Do("AchievementItem ClaimReward", "wait 0.1");
            // Claiming tier 0 pays 5000, so 5000 + 5000 = 10000.
            Assert.Equal(10000, g.gc.playerMoney);
            // The index moves to tier 1, whose button stays off because 12 is not enough for it.
            Assert.Equal(1, Loyal().achIndex);
            Assert.False(Loyal().achButton.interactable);
            var log = g.Log(() => g.Do("MainMenuControl OpenAchievementsUI"));
            // Opening the achievements UI logs the first achievement at 100%. Start must keep the
            // reward and syncronised marks for it.
            Assert.Contains("YOUR_ACHIEVEMENT_ID_0 100%", log);
            g.Start();
            Assert.Equal(10000, g.gc.playerMoney);
            Assert.Equal(1, g.gc.reward[0]);
            Assert.Equal(1, g.gc.syncronised[0]);
        }
    }

    [Fact]
    public void Achievements_ATierOpensOnlyAfterTheOneBelowIsClaimed()
    {
        using (var g = new Game())
        {
            // 600 is enough for all three tiers. Each pass checks that status has marked only the
            // tiers up to the current one, for example 1, 1, 0 at tier 1.
            g.gc.returningPlayer = 600;
            g.gc.SaveStatsData();
            g.Start();
            g.Do("MainMenuControl AchievementMenuClicked", "wait 0.1");
            for (int tier = 0; tier < 3; tier++)
            {
                Assert.Equal(tier, Loyal().achIndex);
                Assert.True(Loyal().achButton.interactable);
                Assert.Equal(Enumerable.Range(0, 3).Select(i => i <= tier ? 1 : 0), g.gc.status.Take(3));
                g.Do("AchievementItem ClaimReward", "wait 0.1");
                Assert.Equal(1, g.gc.reward[tier]);
            }
            Assert.Equal("COMPLETED", Loyal().achButtonText.text);
            // 5000 start + 5000 + 20000 + 50000 from the three tiers = 80000.
            Assert.Equal(5000 + 5000 + 20000 + 50000, g.gc.playerMoney);
        }
    }

    [Fact]
    public void ClaimingDayOnePays2000AndStartsTheTimerForDayTwo()
    {
        using (var g = new Game())
        {
            g.Do("MainMenuControl DailyRewardsClicked");
            Assert.Equal("DAY 1", Day().title.text);
            Assert.True(Day().claimButton.interactable);
            // Day 1 pays 2000, giving 7000. Day 2 then shows $ 4000 but stays locked.
            g.Do("DailyReward CollectReward", "wait 0.1");
            Assert.Equal(7000, g.gc.playerMoney);
            Assert.Equal("DAY 2", Day().title.text);
            Assert.Equal("$ 4000", Day().claimButtonText.text);
            Assert.False(Day().claimButton.interactable);
            g.Start();
            Assert.Equal(7000, g.gc.playerMoney);
            // totalmoneyEarned counts only the 2000 earned, not the starting 5000.
            Assert.Equal(2000, g.gc.totalmoneyEarned);
            Assert.Equal(2, g.gc.dailyRewardIndex);
            Assert.Equal(1, g.gc.dailyRewardCollected[1]);
        }
    }

    [Theory]
    [InlineData(600, "DAY 3", false, 5000)]
    [InlineData(1500, "DAY 3", true, 5000)]
    [InlineData(3000, "DAY 1", true, 5000)]
    [InlineData(-300, "DAY 3", false, 0)]
    public void DailyReward_SameDayWaits_NextDayOpens_TwoDaysRestart_ClockBackTakesTheMoney(int minutesAgo, string day, bool open, int money)
    {
        using (var g = new Game())
        {
            // Day 2 is marked collected at a time minutesAgo in the past. 600 minutes waits, 1500
            // opens day 3, 3000 restarts at DAY 1, and a future time leaves 0 money.
            g.gc.dailyRewardIndex = 3;
            g.gc.dailyRewardCollected[2] = 1;
            g.gc.tempTime = Ago(minutesAgo);
            g.gc.SavePlayerData();
            g.Start();
            g.Do("MainMenuControl DailyRewardsClicked");
            Assert.Equal(day, Day().title.text);
            Assert.Equal(open, Day().claimButton.interactable);
            Assert.Equal(money, g.gc.playerMoney);
            // When still waiting, the slider shows the part of a day gone: 600 / 1440 is about
            // 0.42, compared to two decimals.
            if (!open && money > 0) Assert.Equal(600 / 1440f, Day().progressSlider.value, 2);
        }
    }

    [Fact]
    public void DailyReward_Day10IsClaimedAndComesBackTheNextDay()
    {
        using (var g = new Game())
        {
            g.gc.dailyRewardIndex = 10;
            g.gc.dailyRewardCollected[9] = 2;
            g.gc.SavePlayerData();
            g.Start();
            g.Do("MainMenuControl DailyRewardsClicked", "DailyReward CollectReward", "wait 0.1");
            // Day 10 pays 20000, so 5000 + 20000 = 25000. The panel stays on DAY 10, now locked.
            Assert.Equal(25000, g.gc.playerMoney);
            Assert.Equal("DAY 10", Day().title.text);
            Assert.False(Day().claimButton.interactable);
            // Putting the saved time 1500 minutes back makes day 10 claimable again.
            g.gc.tempTime = Ago(1500);
            g.gc.SavePlayerData();
            g.Start();
            g.Do("MainMenuControl DailyRewardsClicked");
            Assert.Equal("DAY 10", Day().title.text);
            Assert.True(Day().claimButton.interactable);
        }
    }

    [Fact]
    public void SignInShowsTopThreeAndThePlayersRows_AlsoInLastPlace_ReportsProgress_AndTheView()
    {
        using (var g = new Game())
        {
            // Each score is a file named for the player, under scores and then the board id in
            // g.relay, holding its value as text.
            foreach (var (board, who, v) in new[] { ("WINS", "bob", 10), ("WINS", "carol", 8), ("WINS", "dave", 5), ("WINS", "erin", 1), ("MONEY", "bob", 90000) })
            {
                var dir = Directory.CreateDirectory(Path.Combine(g.relay, "scores", "YOUR_" + board + "_LEADERBOARD_ID")).FullName;
                File.WriteAllText(Path.Combine(dir, who), v.ToString());
            }
            g.gc.onlineRaceWins = 2;
            g.gc.totalmoneyEarned = 50000;
            var lb = g.gc.lManager;
            g.Do("MainMenuControl LeaderBoardMenuClicked");
            Assert.True(lb.signInButton.activeSelf);
            Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "alice");
            g.Do("LeaderBoardManager LeaderBoardSignInButton", "wait 1", "LeaderBoardManager ReportProgress",
                "MainMenuControl LeaderBoardMenuClicked", "wait 0.1");
            Assert.False(lb.signInButton.activeSelf);
            Assert.True(lb.onlineWinBoard.activeSelf && lb.moneyBoard.activeSelf);
            // Alice's 2 wins rank 4th among bob 10, carol 8, dave 5 and erin 1, so dave is shown
            // before her and erin after.
            Assert.Equal(new[] { "bob", "10", "carol", "dave" }, new[] { lb.winnerFirstName, lb.winnerFirstScore, lb.winnerSecName, lb.winnerThirdName }.Select(t => t.text));
            Assert.Equal(new[] { "dave", "alice", "4", "2", "erin" }, new[] { lb.winnerBeforeName, lb.winnerPlayerName, lb.winnerPlayerRank, lb.winnerPlayerScore, lb.winnerAfterName }.Select(t => t.text));
            // On the money board Alice's 50000 is second after bob's 90000, the third row shows
            // "-" and her own row is hidden.
            Assert.Equal(new[] { "bob", "alice", "$ 50000", "-" }, new[] { lb.richFirstName, lb.richSecName, lb.richSecScore, lb.richThirdName }.Select(t => t.text));
            Assert.False(lb.richPlayerName.enabled);
            // With erin removed, Alice is last and the row after her shows "-".
            File.Delete(Path.Combine(g.relay, "scores", "YOUR_WINS_LEADERBOARD_ID", "erin"));
            g.Do("MainMenuControl LeaderBoardMenuClicked", "wait 0.1");
            Assert.Equal(new[] { "dave", "alice", "4", "-" }, new[] { lb.winnerBeforeName, lb.winnerPlayerName, lb.winnerPlayerRank, lb.winnerAfterName }.Select(t => t.text));
            // An empty money board still shows.
            Directory.Delete(Path.Combine(g.relay, "scores", "YOUR_MONEY_LEADERBOARD_ID"), true);
            g.Do("MainMenuControl LeaderBoardMenuClicked", "wait 0.1");
            Assert.True(lb.moneyBoard.activeSelf);
            var log = g.Log(() => g.Do("MainMenuControl OpenLeaderBoardUI"));
            // The leaderboard UI logs Alice's rank, name and score. After Start,
            // lastReportedWinStat must hold the reported 2.
            Assert.Contains("4. alice 2;", log);
            g.Start();
            Assert.Equal(2, g.gc.lastReportedWinStat);
        }
    }

    [Fact]
    public void AnOldRewardTimeShowsTheOffer_YesPaysOnce_NoPaysNothingAndWaitsAgain()
    {
        using (var g = new Game())
        {
            // A reward time 31 minutes old makes Start show the offer of $ 1,000. Yes pays it once
            // (6000), and no offer returns after Start.
            g.gc.rewardTempTime = Ago(31);
            g.gc.SavePlayerData();
            g.Start();
            var pop = Object.FindObjectsOfType<PopUp>().Single();
            Assert.True(pop.ad.activeSelf);
            Assert.Equal("$ 1,000", pop.adAmountText.text);
            g.Do("PopUp yesButton true", "wait 1");
            Assert.Equal(6000, g.gc.playerMoney);
            g.Start();
            Assert.Equal(6000, g.gc.playerMoney);
            Assert.Equal(1, g.gc.playerAdShown);
            Assert.Empty(Object.FindObjectsOfType<PopUp>());

            // The second offer shows LEVEL 2. Answering no pays nothing, keeps playerAdShown at 1
            // and shows no offer after Start.
            g.gc.rewardTempTime = Ago(31);
            g.gc.SavePlayerData();
            g.Start();
            Assert.Equal("LEVEL 2", Object.FindObjectsOfType<PopUp>().Single().adLevelText.text);
            g.Do("PopUp noButton true", "wait 1");
            Assert.Empty(Object.FindObjectsOfType<PopUp>());
            Assert.Equal(6000, g.gc.playerMoney);
            Assert.Equal(1, g.gc.playerAdShown);
            g.Start();
            Assert.Empty(Object.FindObjectsOfType<PopUp>());
        }
    }
}
