/*
 * Drives the main menu with command strings on a Game and checks the widgets, saved settings and
 * audio mixer level they leave behind. Each test opens a Game in a using block and sends strings
 * naming an object, a method and any argument through Do. Many tests call Start again and assert a
 * second time, so the value must hold across that call. Mixer reads the mixer's exposed parameter,
 * and the sound test uses it to tell off (-80) from on (5).
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Reads "MyExposedParam" from the controller's mixer; the sound test expects -80 with sound
    /// off and 5 with it on.
    /// </summary>
    static float Mixer(Game g) { float v; g.gc.aMixer.GetFloat("MyExposedParam", out v); return v; }

    [Fact]
    public void SetPlayerNameSavesItAndAnEmptyFieldIsIgnored()
    {
        using (var g = new Game())
        {
            // The name is typed into the field before SetPlayerName reads it. After Start the name
            // must still be Alice and must be shown again in the field.
            g.Do("playerNameText text Alice", "MainMenuControl SetPlayerName");
            g.Start();
            Assert.Equal("Alice", g.gc.playerName);
            var field = g.gc.mainMenuControl.playerNameText;
            Assert.Equal("Alice", field.text);
            // An empty field must not overwrite the saved name, so after another SetPlayerName and
            // Start it is still Alice.
            field.text = "";
            g.Do("MainMenuControl SetPlayerName");
            g.Start();
            Assert.Equal("Alice", g.gc.playerName);
        }
    }

    [Fact]
    public void QuickRaceLengthAndDifficultyAreShownAndSaved()
    {
        using (var g = new Game())
        {
            var m = g.gc.mainMenuControl;
            g.Do("MainMenuControl OpenQuickRaceMenu");
            Assert.True(m.quickRaceMenu.activeSelf);
            // With nothing chosen yet, half length and easy are the highlighted buttons.
            Assert.Equal(m.activeColor, m.halfLength.image.color);
            Assert.Equal(m.activeColor, m.quickRaceEasy.image.color);
            // Difficulty is set to 1 and then 2, so only the last choice should be kept. The
            // colors checked after Start show mode 1 as full length and difficulty 2 as pro.
            g.Do("MainMenuControl changeQuickRaceMode 1", "MainMenuControl changeQuickRaceDiff 1", "MainMenuControl changeQuickRaceDiff 2");
            g.Start();
            // m is read again after Start so the colors below come from the current menu control.
            m = g.gc.mainMenuControl;
            Assert.Equal(1, g.gc.quickRaceMode);
            Assert.Equal(2, g.gc.quickRaceDifficulty);
            g.Do("MainMenuControl OpenQuickRaceMenu");
            Assert.Equal(m.activeColor, m.fullLength.image.color);
            Assert.Equal(m.disabledColor, m.halfLength.image.color);
            Assert.Equal(m.activeColor, m.quickRacePro.image.color);
            Assert.Equal(m.disabledColor, m.quickRaceHard.image.color);
        }
    }

    [Fact]
    public void SoundTurnsOffInTheMenuAndOnInARaceAndIsSaved()
    {
        using (var g = new Game())
        {
            // One toggle from the starting state turns sound off (sound 0, mixer -80), and Start
            // must keep it off.
            g.Do("MainMenuControl ToggleSound");
            g.Start();
            var m = g.gc.mainMenuControl;
            Assert.Equal(0, g.gc.sound);
            Assert.Equal(m.soundOffColor, m.soundOnOff.image.color);
            Assert.Equal(-80f, Mixer(g));
            // A quick race loads build index 1, and the in-race button must start out showing
            // sound off.
            g.Do("MainMenuControl StartQuickRace", "wait 3");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(g.gc.soundOffColor, g.gc.inGameSoundButton.image.color);
            Assert.Equal(-80f, Mixer(g));
            // The in-race toggle turns sound on (mixer 5), and the menu button must show that
            // after returning. It must also survive Start.
            g.Do("inGameSoundButton toggleSound");
            Assert.Equal(g.gc.soundOnColor, g.gc.inGameSoundButton.image.color);
            Assert.Equal(5f, Mixer(g));
            g.Do("FinishLine returnMainMenu", "wait 3");
            Assert.Equal(g.gc.soundOnColor, g.gc.mainMenuControl.soundOnOff.image.color);
            g.Start();
            Assert.Equal(1, g.gc.sound);
            Assert.Equal(5f, Mixer(g));
            Assert.Equal(g.gc.soundOnColor, g.gc.mainMenuControl.soundOnOff.image.color);
        }
    }

    [Fact]
    public void BackKeyAsksThenFadesAndMovesTheAppToTheBackground()
    {
        using (var g = new Game())
        {
            // Two Escape presses must still leave exactly one popup, as Single checks.
            g.Do("key Escape", "wait 0.1", "key Escape", "wait 0.1");
            Assert.Equal("Exit the game ?", Object.FindObjectsOfType<PopUp>().Single().popUpMessage.text);
            g.Do("PopUp noButton true", "wait 0.1");
            Assert.Empty(Object.FindObjectsOfType<PopUp>());
            g.Do("key Escape", "wait 0.1");
            // The log is captured around the yes branch so the background move can be checked from
            // its logged call.
            var log = g.Log(() => g.Do("PopUp yesButton true", "wait 1"));
            Assert.Equal("Exiting Game...", g.Text("fadeText"));
            Assert.Contains("currentActivity.moveTaskToBack(True)", log);
            // Back in the app, the Back key asks again.
            g.Do("key Escape", "wait 0.1");
            Assert.Single(Object.FindObjectsOfType<PopUp>());
        }
    }

    [Fact]
    public void MenuNavigation()
    {
        using (var g = new Game())
        {
            var m = g.gc.mainMenuControl;
            var cam = Camera.main.transform;
            // StatsOnOff flips the StatsOut flag. A second call, after the quick race menu was
            // opened, closes both it and the stats and leaves the camera left of -1.5.
            g.Do("MainMenuControl StatsOnOff");
            Assert.True(m.statsAnim.GetBool("StatsOut"));
            g.Do("MainMenuControl OpenQuickRaceMenu", "MainMenuControl StatsOnOff", "wait 1");
            Assert.False(m.statsAnim.GetBool("StatsOut"));
            Assert.False(m.quickRaceMenu.activeSelf);
            Assert.True(cam.position.x < -1.5f);
            // Left on the stats view, the camera shakes around it and does not wander off.
            float farthest = 0;
            // 2000 steps of 0.1 s each. The camera's distance from x = -1.75 is tracked, and the
            // largest one must stay within 0.21.
            for (int i = 0; i < 2000; i++) { g.Wait(0.1f); farthest = System.Math.Max(farthest, System.Math.Abs(cam.position.x + 1.75f)); }
            Assert.InRange(farthest, 0, 0.21f);

            // The tabs are exclusive: opening one content panel hides the one before.
            g.Do("MainMenuControl DailyRewardsClicked");
            Assert.True(m.dailyRewardsMenuContent.activeSelf);
            Assert.False(m.statsMenuContent.activeSelf);
            g.Do("MainMenuControl AchievementMenuClicked");
            Assert.False(m.dailyRewardsMenu.GetComponent<Animator>().GetBool("HasClicked"));
            g.Do("MainMenuControl LeaderBoardMenuClicked");
            Assert.True(m.leaderBoardMenuContent.activeSelf);
            Assert.False(m.dailyRewardsMenuContent.activeSelf);
            Assert.True(m.leaderSignInButton.gameObject.activeSelf);
            g.Do("MainMenuControl StatsMenuClicked");
            Assert.True(m.statsMenuContent.activeSelf);
            Assert.False(m.leaderBoardMenuContent.activeSelf);

            var offers = m.specialOffersMenu.GetComponent<Animator>();
            // The offers panel slides in and the camera moves right of 1.5. Opening the garage
            // closes the offers and hides the race menu.
            g.Do("MainMenuControl SpecialOfferButton", "wait 1");
            Assert.True(offers.GetBool("OffersIn"));
            Assert.True(cam.position.x > 1.5f);
            g.Do("MainMenuControl OpenGarageMenu");
            Assert.False(offers.GetBool("OffersIn"));
            Assert.True(m.garageMenu.activeSelf);
            Assert.False(m.raceMenu.activeSelf);

            // The race menu is turned back on because the garage hid it. Without PLAY_GAMES_PLAYER
            // set, the online menu stays closed and shows "Not Logged In".
            g.Do("raceMenu SetActive true", "MainMenuControl OpenOnlineMenu", "wait 1");
            Assert.False(m.onlineRaceMenu.activeSelf);
            Assert.False(m.disableButtonsObj.activeSelf);
            Assert.True(m.warningObject.activeSelf);
            Assert.Equal("Not Logged In", m.warningText.text);
            // Once PLAY_GAMES_PLAYER is set, the online menu opens with zero pending invitations
            // and the incoming label hidden.
            System.Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", "alice");
            g.Do("MainMenuControl OpenOnlineMenu");
            Assert.True(m.onlineRaceMenu.activeSelf);
            Assert.False(m.disableButtonsObj.activeSelf);
            Assert.Equal("Pending Invitations (<b>0</b>)", m.incomingButton.GetComponentInChildren<Text>().text);
            Assert.False(m.incomingText.enabled);
        }
    }

    [Fact]
    public void LayoutWarningCloseCarColoursAndDebugCar()
    {
        using (var g = new Game())
        {
            // The layout components are checked at fixed values: a 1280 by 720 size, the anchor to
            // four decimal places and a handle 135 wide.
            Assert.Equal(new Vector2(1280, 720), Object.FindObjectOfType<ResolutionManager>().rectransform.sizeDelta);
            Assert.Equal(0.4375f, Object.FindObjectOfType<AnchorAspectFitter>().rectT.anchorMin.x, 4);
            Assert.Equal(new Vector2(135, 0), Object.FindObjectOfType<HandleForRes>().rt.sizeDelta);
            var m = g.gc.mainMenuControl;
            g.Do("MainMenuControl DisplayWarning Careful");
            Assert.True(m.warningObject.activeSelf);
            g.Do("closeWarning hideParent");
            Assert.False(m.warningObject.activeSelf);

            // The body color and sticker index are set before the race, so the player's car must
            // show red and sticker 3 from StickerManager.
            g.gc.carBodyColor = new Color(1, 0, 0);
            g.gc.playerStickerIndex = 3;
            g.Do("MainMenuControl StartQuickRace", "wait 3");
            var data = Object.FindObjectOfType<PlayerCarData>();
            Assert.Equal(new Color(1, 0, 0), data.BodySR.color);
            Assert.True(data.DecalSR.enabled);
            Assert.Same(StickerManager.instance.stickerSprites[3], data.DecalSR.sprite);

            // A DebugCar is built by hand with a Rigidbody2D, two wheel joints, two sliders and an
            // image. All three text fields share one Text.
            var car = new GameObject("DebugCar");
            car.AddComponent<Rigidbody2D>();
            car.AddComponent<WheelJoint2D>();
            car.AddComponent<WheelJoint2D>();
            var d = car.AddComponent<DebugCar>();
            d.gasSlider = new GameObject("gas").AddComponent<Slider>();
            d.shiftPedalSlider = new GameObject("shift").AddComponent<Slider>();
            d.rpmImg = new GameObject("rpm").AddComponent<Image>();
            d.frontWheelAngleText = d.backWheelAngleText = d.skiddingText = new GameObject("text").AddComponent<Text>();
            g.Wait(0.02f);
            d.gear = 2;
            d.gasSlider.value = 1;
            // After 2 s at full gas in gear 2, the engine must be above 750 rpm and the car must
            // be past x = 1.
            g.Wait(2);
            Assert.True(d.currentEngineRpm > 750);
            Assert.True(car.transform.position.x > 1, "x " + car.transform.position.x);
        }
    }
}
