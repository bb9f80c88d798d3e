/*
 * Garage panel for buying a preset color. The player picks a car part and taps a swatch to preview
 * its color on the menu car's sprites, then confirms a priced popup. Only the confirmed path
 * charges normalColorCost, copies the previewed colors into GameController, saves, and returns to
 * the garage menu. OnEnable looks up the shared objects and resets the panel each time it opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorPalette : MonoBehaviour {
  public bodyParts bodyPart;
  public MainMenuController mainMenuControl;
  public GameObject garageMenu;
  public GameObject popUp;
  public GameObject popUpParent;
    
  [Header("Parts")]
  public SpriteRenderer BodySR;
  public SpriteRenderer RimFrontSR;
  public SpriteRenderer RimRearSR;
  public SpriteRenderer BreakFrontSR;
  public SpriteRenderer BreakRearSR;
  public SpriteRenderer DiscFrontSR;
  public SpriteRenderer DiscRearSR;
  public SpriteRenderer DecalSR;


  [Header("Buttons UI Reference")]
  public Image bodyButtonImg;
  public Image discButtonImg;
  public Image breakButtonImg;
  public Image rimsButtonImg;
  public Image decalsButtonImg;
  public Transform DecalsTR;
  public Transform colorPalette;
  public Button applyButton;
  public Text applyButtonText;

  [Header("Colors")]
  public Color[] paletteColors = new Color[14];

  public GameController gc;
  public MenuCar mCar;
	// Use this for initialization
  void Start() {
    bodyPart = bodyParts.Body;
    // Swatch i takes paletteColors[i], so the palette may hold no more Images than there are
    // colors; an Image on colorPalette itself would come first.
    Image[] paletteFamilies = colorPalette.GetComponentsInChildren<Image>();
    for (int i = 0; i < paletteFamilies.Length; i++) {
      paletteFamilies[i].color = paletteColors[i];
    }
  }
  void OnEnable() {
    gc = GameController.instance;
    mCar = GameObject.FindWithTag("MenuCar").GetComponent<MenuCar>();
    // ResetPanel reads gc, so these lookups must come first.
    mainMenuControl = GameObject.FindWithTag("MainMenuControl").GetComponent<MainMenuController>();

    /*reset some visuals*/

    ResetPanel();
  }
	// Update is called once per frame
	void Update () {
	}
  public enum bodyParts { Body, Rim, Break, Disc, Decals };
  /// <summary>
  /// IDs do not follow the enum order: 0 is body, 1 brake, 2 decals, 3 disc, 4 rim; any other ID
  /// keeps the current part.
  /// </summary>
  public void changePart(int partID) {
    switch (partID) {
      case 0:
        bodyPart = bodyParts.Body;
        break;
      case 1:
        bodyPart = bodyParts.Break;
        break;
      case 2:
        bodyPart = bodyParts.Decals;
        break;
      case 3:
        bodyPart = bodyParts.Disc;
        break;
      case 4:
        bodyPart = bodyParts.Rim;
        break;
      default:
        break;
    }
  }
  /// <summary>
  /// Front and rear renderers get the same color, which is why only the front one is saved later.
  /// </summary>
  public void changeColor(Image bucket) {
    switch (bodyPart) {
      case bodyParts.Body:
        BodySR.color = bucket.color;
        break;
      case bodyParts.Break:
        BreakFrontSR.color = bucket.color;
        BreakRearSR.color = bucket.color;
        break;
      case bodyParts.Decals:
        DecalSR.color = bucket.color;
        break;
      case bodyParts.Disc:
        DiscFrontSR.color = bucket.color;
        DiscRearSR.color = bucket.color;
        break;
      case bodyParts.Rim:
        RimFrontSR.color = bucket.color;
        RimRearSR.color = bucket.color;
        break;
    }
    // Enabled regardless of money; ApplyChangedColor checks funds again before showing the popup.
    applyButton.interactable = true;
  }
  public void ApplyChangedColor() {
    if (gc.playerMoney >= gc.normalColorCost) {
      GameObject popup = Instantiate(popUp, popUpParent.transform.position, popUp.transform.rotation);
      popup.transform.SetParent(popUpParent.transform);
      popup.transform.localScale = Vector3.one;
      // A zero sizeDelta sizes the popup to its anchor area under popUpParent.
      popup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

      PopUp p = popup.GetComponent<PopUp>();
      p.Message = "Are you sure ? <b>You will pay $ " + gc.normalColorCost.ToString() + "</b>";
      p.resetListeners();
      p.yesButtonClicked += applyColorConfirmed; //register handler
      // Declining leaves the previewed colors on the car and charges nothing.
      p.noButtonClicked += CancelPopUp;
    }
    else {
      mainMenuControl.DisplayWarning("Not Enough Money !");
    }
  }

  void CancelPopUp() {
    //nothing happens
  }

  public void applyColorConfirmed() {

    gc.playerMoney -= gc.normalColorCost;
    gc.totalmoneySpend += gc.normalColorCost;

    // Rear renderers are not read; after changeColor they match the front.
    gc.carBodyColor = BodySR.color;
    gc.carRimsColor = RimFrontSR.color;
    gc.carBreakColor = BreakFrontSR.color;
    gc.carDiscColor = DiscFrontSR.color;
    gc.carStickerColor = DecalSR.color;
    gc.SavePlayerData();
    gc.SaveStatsData();
    // Achievements are checked after the spend totals are saved.
    AchievementsManager am = GameObject.FindWithTag("AchievementManager").GetComponent<AchievementsManager>();
    am.CheckAchToSave();
    garageMenu.SetActive(true);
    transform.gameObject.SetActive(false);
  }

  public void ResetPanel() {
    /*apply button*/
    if (gc.playerMoney < gc.normalColorCost) {
      applyButton.interactable = false;
      applyButtonText.enabled = true;
    }

    else {
      applyButton.interactable = true;
      applyButtonText.enabled = false;
    }

    /*Body Buttons*/
    bodyPart = bodyParts.Body;
    bodyButtonImg.enabled = true;
    discButtonImg.enabled = false;
    breakButtonImg.enabled = false;
    rimsButtonImg.enabled = false;
    decalsButtonImg.enabled = false;
  }
  public void cancelColorChanges() {
    // Delegates to MenuCar.AssaignColors; gc's stored colors are not touched here.
    mCar.AssaignColors();
  }
}
