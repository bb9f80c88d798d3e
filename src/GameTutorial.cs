using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first quick race's tutorial, on the race scene's "Tutorial" object: start the engine, press
/// the gas, then press the shift pedal and shift up; after that the flag is cleared and the
/// countdown starts.
/// </summary>
public class GameTutorial : MonoBehaviour {
  public bool tutorial;
  public Text hintText;
  EngineController engineControl;

  public void StartTutorial() {
    engineControl = GameObject.FindGameObjectWithTag("Player").GetComponent<EngineController>();
    hintText.gameObject.SetActive(true);
    hintText.text = "Start the engine";
  }

  /// <summary>
  /// From here the player's EngineController reports the gas and, once, the gear change.
  /// </summary>
  public void EngineStarted() {
    engineControl.tutorial = true;
    hintText.text = "Press the gas pedal";
  }

  public void GasPedalPressed() {
    hintText.text = "Press the shift pedal and shift up";
  }

  public void GearChanged() {
    tutorial = false;
    hintText.gameObject.SetActive(false);
    PlayerPrefs.SetInt("Tutorial", 0);
    GameController.instance.StartQuickRaceCountDown();
  }
}
