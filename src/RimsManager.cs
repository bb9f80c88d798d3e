using UnityEngine;

/// <summary>
/// Holds the rim sprites picked by index; single persistent instance, later copies destroy themselves.
/// </summary>
public class RimsManager : MonoBehaviour {
  public static RimsManager instance;
  public Sprite[] rimsSprites;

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
}
