using System;
using UnityEngine;

/// <summary>
/// Serializable quick-race and sound settings, saved as one object in settingsData.dat.
/// </summary>
[System.Serializable]
public class SettingsData
{
    public int quickRaceDifficulty;
    public int quickRaceMode;
    public int sound;
}
