/*
 * Garage panel for buying a free-form color. A click on the HSV image runs a coroutine that
 * captures that region of the rendered screen, reads the pixel under the pointer and paints it on
 * the selected car part. The preview only changes the menu car's sprites. The confirm popup
 * charges customColorCost, copies the colors into GameController and saves. OnEnable sets the
 * Apply button by whether the player can afford it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CustomColorPalette : MonoBehaviour {
  [Header("Main Menu Control")]
  public MainMenuController mainMenuControl;
  public bodyParts bodyPart;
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
  public Button applyButton;
  public Text applyButtonText;

  [Header("Colors")]
  public RectTransform hsvColorImg;
  public Transform colorPalette;
  public RectTransform picker;
  public Color chosenColor;
  /// <summary>
  /// Screen capture from the last pick, replaced on each new pick.
  /// </summary>
  public Texture2D tex;

  public GameController gc;
  public MenuCar mCar;

  void OnEnable() {
    gc = GameController.instance;
    mCar = GameObject.FindWithTag("MenuCar").GetComponent<MenuCar>();

    mainMenuControl = GameObject.FindWithTag("MainMenuControl").GetComponent<MainMenuController>();
    // Apply is disabled and its notice shown while the player can't afford customColorCost.
    if (gc.playerMoney < gc.customColorCost) {
      applyButton.interactable = false;
      applyButtonText.enabled = true;
    }

    else {
      applyButton.interactable = true;
      applyButtonText.enabled = false;
    }

  }
	// Update is called once per frame
	void Update () {
	
	}
  public enum bodyParts { Body, Rim, Break, Disc, Decals };
  /// <summary>
  /// IDs map 0 to body, 1 brake, 2 decals, 3 disc, 4 rim, not the enum order; any other ID keeps
  /// the current part.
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

  IEnumerator captureScreen() {
    // Hidden so the picker marker is not captured in the screen pixels read below.
    picker.gameObject.SetActive(false);
    // ReadPixels needs the finished frame, so the capture waits for the end of the frame.
    yield return new WaitForEndOfFrame();
    //get local mouse position in Pallete Image
    Vector2 localPointerPosition;
    // Converts the pointer into hsvColorImg's local space, where the rect's min and max bound it.
    if (RectTransformUtility.ScreenPointToLocalPointInRectangle(hsvColorImg, Input.mousePosition, Camera.main, out localPointerPosition)) {

    }
    //transform position to better suit image clamping
    Vector2 pos = localPointerPosition;
    Vector3 minPosition = hsvColorImg.rect.min;
    Vector3 maxPosition = hsvColorImg.rect.max;
    pos.x = Mathf.FloorToInt(Mathf.Clamp(localPointerPosition.x, minPosition.x, maxPosition.x));
    // The point is clamped to the image rect and floored, and y is shifted down one unit.
    pos.y = Mathf.FloorToInt(Mathf.Clamp(localPointerPosition.y, minPosition.y, maxPosition.y)) - 1;
   //update picker's position
    picker.localPosition = pos;
    //calc texture size(x,y)
    int rectWidth = Mathf.FloorToInt(hsvColorImg.rect.width);
    int rectHeigth = Mathf.FloorToInt(hsvColorImg.rect.height);
    //capture screen texture at the same size of the HSV Image, freeing the last pick's
    if (tex != null) Destroy(tex);
    tex = new Texture2D(rectWidth, rectHeigth);
    // Reads a rect-sized block centred on the image's screen position; it lines up with the image
    // when one rect unit is one screen pixel and the pivot is centred.
    tex.ReadPixels(new Rect(Camera.main.WorldToScreenPoint(hsvColorImg.position).x - rectWidth / 2f, Camera.main.WorldToScreenPoint(hsvColorImg.position).y - rectHeigth / 2f, rectWidth, rectHeigth), 0, 0);
    tex.Apply();
    //Calc clamped position from HSV Image center
    int posX = Mathf.FloorToInt(Mathf.Clamp(pos.x + rectWidth / 2f, 0, rectWidth - 1));
    int posY = Mathf.FloorToInt(Mathf.Clamp(pos.y + rectHeigth / 2f, 0, rectHeigth - 1));
    //get pixel from there
    chosenColor = tex.GetPixel(posX, posY);
    //fill alpha (shouldnt be <1)
    chosenColor.a = 1;
    //unlock APPLY button
    applyButton.interactable = true;
    picker.gameObject.SetActive(true);
    // Paints the selected part once the color is known; nothing is saved until the purchase is
    // confirmed.
    paintChosenPart();
  }

  public void changeColor() {
    // The color is applied a frame later, after the coroutine's end-of-frame wait.
    StartCoroutine(captureScreen());
  }

  void paintChosenPart() {
    switch (bodyPart) {
      case bodyParts.Body:
        BodySR.color = chosenColor;
        break;
      case bodyParts.Break:
        BreakFrontSR.color = chosenColor;
        BreakRearSR.color = chosenColor;
        break;
      case bodyParts.Decals:
        DecalSR.color = chosenColor;
        break;
      case bodyParts.Disc:
        DiscFrontSR.color = chosenColor;
        DiscRearSR.color = chosenColor;
        break;
      case bodyParts.Rim:
        RimFrontSR.color = chosenColor;
        RimRearSR.color = chosenColor;
        break;
    }
  }
  public void cancelColorChanges() {
    mCar.AssaignColors();
  }

  public void applyCustomColor() {
    if (gc.playerMoney >= gc.customColorCost) {
      GameObject popup = Instantiate(popUp, popUpParent.transform.position, popUp.transform.rotation);
      popup.transform.SetParent(popUpParent.transform);
      popup.transform.localScale = Vector3.one;
      popup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

      PopUp p = popup.GetComponent<PopUp>();
      p.Message = "Are you sure ? <b>You will pay $ " + gc.customColorCost + "</b>";
      p.resetListeners();
      p.yesButtonClicked += applyCustomColorConfirmed; //register handler
      // Declining keeps the preview on the car without charging.
      p.noButtonClicked += CancelPopUp;
    }

    else {
      mainMenuControl.DisplayWarning("Not Enough Money !");
    }
  }

  void CancelPopUp() {
    //nothing happens
  }

  public void applyCustomColorConfirmed() {
    gc.playerMoney -= gc.customColorCost;
    gc.totalmoneySpend += gc.customColorCost;

    // Only the front renderers are read; paintChosenPart gives the rear ones the same color.
    gc.carBodyColor = BodySR.color;
    gc.carRimsColor = RimFrontSR.color;
    gc.carBreakColor = BreakFrontSR.color;
    gc.carDiscColor = DiscFrontSR.color;
    gc.carStickerColor = DecalSR.color;
    gc.SavePlayerData();
    gc.SaveStatsData();
    AchievementsManager am = GameObject.FindWithTag("AchievementManager").GetComponent<AchievementsManager>();
    // Achievements are checked after the spend totals are saved, then the garage menu returns.
    am.CheckAchToSave();
    garageMenu.SetActive(true);
    transform.gameObject.SetActive(false);
  }
}
