/*
 * Resizes a rect to the reference height while keeping the screen's aspect ratio; a 1920x1080
 * screen with Refheight 720 gets width 1280, truncated to an integer.
 */
using UnityEngine;

public class ResolutionManager : MonoBehaviour {
    public RectTransform rectransform;
    public float width;
    public float height;
    public float Refheight;
    public float currentAspect;

    // Use this for initialization
    void Start () {
        width = Screen.width;
        height = Screen.height;

        width = ( Refheight / height ) * width;
        rectransform.sizeDelta = new Vector2((int)width, Refheight);
	}
}
