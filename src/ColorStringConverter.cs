using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads colours back from the text Color.ToString() writes, e.g. "RGBA(1.000, 0.500, 0.000, 1.000)";
/// single persistent instance, later copies destroy themselves.
/// </summary>
public class ColorStringConverter : MonoBehaviour {
  public static ColorStringConverter instance;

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

  public Color StringToColor(string colorString) {
    // Strip "RGBA(" and ")", then read the four numbers between the commas.
    string[] values = colorString.Substring(5, colorString.Length - 6).Split(',');
    return new Color(float.Parse(values[0], CultureInfo.InvariantCulture),
                     float.Parse(values[1], CultureInfo.InvariantCulture),
                     float.Parse(values[2], CultureInfo.InvariantCulture),
                     float.Parse(values[3], CultureInfo.InvariantCulture));
  }
}
