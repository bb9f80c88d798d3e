using UnityEngine;

/// <summary>
/// Width is derived from screen height, e.g. 1080 px gives 135.
/// </summary>
public class HandleForRes : MonoBehaviour {

    public RectTransform rt;
	// Use this for initialization
	void Start () {
        float h = Screen.height/8f;

       // A zero y keeps the anchored height.
       rt.sizeDelta = new Vector2(h, 0);

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
