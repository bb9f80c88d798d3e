using UnityEngine;

/// <summary>
/// Holds the sticker sprites picked by index (index 14 means no sticker and is never looked up);
/// single persistent instance, later copies destroy themselves.
/// </summary>
public class StickerManager : MonoBehaviour {
  public static StickerManager instance;
  public Sprite[] stickerSprites;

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
