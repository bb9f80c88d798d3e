using UnityEngine;

/// <summary>
/// Hands out copies of the prefabs set here, looked up by the prefab's name; single persistent
/// instance, later copies destroy themselves.
/// </summary>
public class ObjectPool : MonoBehaviour {
  public static ObjectPool instance;
  public GameObject[] objectPrefabs;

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

  /// <summary>
  /// Returns a new copy of the prefab named objectType. No copies are kept for reuse (the road
  /// pieces go with their race scene), so with onlyPooled set, or for an unknown name, it returns null.
  /// </summary>
  public GameObject GetObjectForType(string objectType, bool onlyPooled) {
    for (int i = 0; i < objectPrefabs.Length; i++)
    {
      if (objectPrefabs[i].name == objectType && !onlyPooled)
      {
        return Instantiate(objectPrefabs[i]);
      }
    }
    return null;
  }
}
