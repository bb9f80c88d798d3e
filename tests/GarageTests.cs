/*
 * Drives the garage colour panels through command strings passed to Game and checks three things:
 * the player's money, the saved car colours in gc, and the colours on the live car parts. Each
 * test opens the garage, picks a colour, applies it, and confirms the PopUp when one is needed. It
 * then calls g.Start() and checks the values again. The theory runs both panels with money one
 * below the prices that the other tests pay (10000 preset, 30000 custom).
 */
using UnityEngine;
using Xunit;

public class GarageTests
{
    /// <summary>
    /// The three-argument constructor gives red an alpha of 1, the same as Color.black.
    /// Assert.Equal compares these structs field by field, so every channel must match exactly.
    /// </summary>
    static readonly Color red = new Color(1, 0, 0), black = Color.black;

    [Fact]
    public void PresetColourPreviewsPaysOnYesIsSavedAndCancelRestores()
    {
        using (var g = new Game())
        {
            g.gc.playerMoney = 25000;
            g.Do("MainMenuControl OpenGarageMenu", "ColorPalette SetActive true",
                "ColorPalette changePart 4", "ColorPalette changeColor color2");
            var car = g.gc.mCar;
            // The preview paints rimsF straight away, but gc.carRimsColor stays white until the
            // price is paid.
            Assert.Equal(red, car.rimsF.color);
            Assert.Equal(Color.white, g.gc.carRimsColor);
            g.Do("ColorPalette ApplyChangedColor", "wait 0.1");
            // The price is shown before any charge, so the money is still 25000 here.
            Assert.Equal("Are you sure ? <b>You will pay $ 10000</b>", g.Text("popUpMessage"));
            Assert.Equal(25000, g.gc.playerMoney);
            g.Do("PopUp yesButton true", "wait 0.1");
            // 25000 − 10000 = 15000, charged only after yes.
            Assert.Equal(15000, g.gc.playerMoney);
            // These values are read again after g.Start(), so the charge, totalmoneySpend and the
            // rim colour must outlast it. The saved colour also reaches the rear rim rimsB, not
            // only the previewed rimsF.
            g.Start();
            Assert.Equal(15000, g.gc.playerMoney);
            Assert.Equal(10000, g.gc.totalmoneySpend);
            Assert.Equal(red, g.gc.carRimsColor);
            Assert.Equal(red, g.gc.mCar.rimsB.color);

            g.Do("MainMenuControl OpenGarageMenu", "ColorPalette SetActive true", "ColorPalette changeColor color1");
            Assert.Equal(black, g.gc.mCar.body.color);
            // Cancel must put the body back to white, the colour it had before color1 previewed
            // black.
            g.Do("ColorPalette cancelColorChanges");
            Assert.Equal(Color.white, g.gc.mCar.body.color);
        }
    }

    [Fact]
    public void CustomColourPickedFromTheImagePays30000()
    {
        using (var g = new Game())
        {
            g.gc.playerMoney = 40000;
            g.Do("MainMenuControl OpenGarageMenu", "CustomColorPalette SetActive true",
                "CustomColorPalette changePart 3", "CustomColorPalette changeColor", "wait 0.1");
            Assert.Equal(black, g.gc.mCar.discF.color);
            g.Do("CustomColorPalette applyCustomColor", "wait 0.1", "PopUp yesButton true", "wait 0.1");
            g.Start();
            // 40000 − 30000 = 10000. The body stays white, so only the disc colour (part 3) was
            // bought.
            Assert.Equal(10000, g.gc.playerMoney);
            Assert.Equal(black, g.gc.carDiscColor);
            Assert.Equal(Color.white, g.gc.carBodyColor);
        }
    }

    [Theory]
    [InlineData(typeof(ColorPalette), "changeColor color2", "ApplyChangedColor", 9999)]
    [InlineData(typeof(CustomColorPalette), "changeColor", "applyCustomColor", 29999)]
    public void Garage_NotEnoughMoneyKeepsApplyOffWarnsAndChargesNothing(System.Type type, string pick, string apply, int money)
    {
        using (var g = new Game())
        {
            g.gc.playerMoney = money;
            string panel = type.Name;
            g.Do("MainMenuControl OpenGarageMenu", panel + " SetActive true");
            var p = GameObject.Find(panel).GetComponent<MonoBehaviour>();
            // applyButton is read by reflection because the panel type varies. It must already be
            // disabled when the panel opens with too little money.
            Assert.False(((UnityEngine.UI.Button)type.GetField("applyButton").GetValue(p)).interactable);
            g.Do(panel + " " + pick, "wait 0.1", panel + " " + apply, "wait 0.1");
            // No PopUp exists, so no confirmation was asked. The warning shows and the money is
            // unchanged.
            Assert.Empty(Object.FindObjectsOfType<PopUp>());
            Assert.Equal("Not Enough Money !", g.gc.mainMenuControl.warningText.text);
            Assert.True(g.gc.mainMenuControl.warningObject.activeSelf);
            Assert.Equal(money, g.gc.playerMoney);
        }
    }
}
