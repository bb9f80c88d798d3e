/*
 * Serializable record of the player's saved settings: ad flags, name, money, car customization
 * indices, colors kept as strings, quick race choices, reward timing and daily reward progress.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public bool hideBanner;
    public bool hideInter;
    public string android_Id;
    public string playerName;
    public int playerMoney;
    public int customStickerIndex;
    public int rimsIndex;
    public string bodyColor;
    public string rimsColor;
    public string discColor;
    public string breakColor;
    public string stickerColor;
    public int quickRaceMode;
    public int quickRaceDifficulty;
    public string tempTime;
    public string rewardTempTime;
    public int dailyRewardIndex;
    public int playerAdShown;
    public int[] dailyRewardCollected;

    public PlayerData()
    {
        // Starts with 10 zeroed slots for daily reward progress.
        dailyRewardCollected = new int[10];
    }
}
