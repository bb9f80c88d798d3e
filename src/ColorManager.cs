/*
 * Keeps one scene-persistent palette: the first instance becomes the shared instance and survives
 * scene loads, and later copies destroy themselves.
 */
using UnityEngine;

public class ColorManager : MonoBehaviour {
  public static ColorManager instance;
  public Color[] paletteColors = new Color[14];

  void Awake() {
    if (instance == null)
    {
      instance = this;
      DontDestroyOnLoad(gameObject);
    }
    else if (instance != this)
    {
      Destroy(gameObject);
    } 
  }
	
	// Update is called once per frame
	void Update () {
	
	}
}
