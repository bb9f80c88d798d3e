/*
 * Serializable counters of wins, losses, draws and games played for quick, online and LAN races,
 * plus money totals, best half and full race times and speeds, and the last reported win and money
 * values.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerStatsData
{
    public int quickRaceWins;
    public int quickRaceLosts;
    public int quickRaceDraws;

    public int onlineRaceWins;
    public int onlineRaceLosts;
    public int onlineRaceDraws;

    public int lanRaceWins;
    public int lanRaceLosts;
    public int lanRaceDraws;

    public int quickGamesPlayed;
    public int onlineGamesPlayed;
    public int lanGamesPlayed;

    public int totalmoneyEarned;
    public int totalmoneySpend;

    public int returningPlayer;

    public float bestSpeedHalf;
    /// <summary>
    /// The finish line code treats a best time of zero as not yet set.
    /// </summary>
    public float bestTimeHalf;

    public float bestSpeedFull;
    public float bestTimeFull;

    public int lastReportedWinStat;
    public int lastReportedMoneyStat;
}
