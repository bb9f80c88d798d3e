/*
 * Deactivates the assigned parentObj whenever hideParent is called.
 */
using UnityEngine;

public class HideWarning : MonoBehaviour {

    public GameObject parentObj;

	public void hideParent () {

        parentObj.SetActive(false);
	
	}

}
