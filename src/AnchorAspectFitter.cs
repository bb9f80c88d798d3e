/*
 * In Start, resizes a rect's horizontal anchors so their width equals the anchor height divided by
 * the camera aspect. The edge on the pivot's side stays fixed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnchorAspectFitter : MonoBehaviour {

	public RectTransform rectT;
	public float currentAspect;

	public float anchorX;
	public float anchorY;

	public float anchorMaxX;
	public float anchorMaxY;

	public float anchorMinX;
	public float anchorMinY;
	
	void Start () {
		currentAspect = Camera.main.aspect;
		anchorMaxX = rectT.anchorMax.x;
		anchorMaxY = rectT.anchorMax.y;
		anchorMinX = rectT.anchorMin.x;
		anchorMinY = rectT.anchorMin.y;
		anchorY = anchorMaxY - anchorMinY;

		if (rectT.pivot.x > 0){
			// With vertical anchors 0.8 to 1.0 and aspect 2, the width is 0.2 / 2 = 0.1, so the
			// min anchor moves to anchorMaxX - 0.1.
			anchorX = anchorMaxX - anchorY / currentAspect;
			rectT.anchorMin = new Vector2(anchorX, anchorMinY);
			rectT.anchorMax = new Vector2 (anchorMaxX, anchorMaxY);
		}
		else {
			anchorX = anchorMinX + anchorY / currentAspect;
			rectT.anchorMin = new Vector2(anchorMinX, anchorMinY);
			rectT.anchorMax = new Vector2 (anchorX, anchorMaxY);
		}
	}	
}
