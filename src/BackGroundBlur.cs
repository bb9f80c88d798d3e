/*
 * Every frame, picks a background sprite from the player's CarController speed in bands of 10.
 * Below 10 uses normal and 50 or more uses fifty.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackGroundBlur : MonoBehaviour {

	public SpriteRenderer bg;
	public Sprite normal;
	public Sprite ten;
	public Sprite twenty;
	public Sprite thirty;
	public Sprite fourty;
	public Sprite fifty;

	private CarController cc;

	void Start () {
		cc = GameObject.FindGameObjectWithTag ("Player").GetComponent<CarController>();
	}
	void Update () {
		float value = cc.speed;
		// For example, a speed of 34 falls in the 30 to 40 band and shows thirty.
		if (value < 10) {
			bg.sprite = normal;
		} else if (value >= 10 && value < 20) {
			bg.sprite = ten;
		} else if (value >= 20 && value < 30) {
			bg.sprite = twenty;
		}
		else if (value >= 30 && value < 40) {
			bg.sprite = thirty;
		}
		else if (value >= 40 && value < 50) {
			bg.sprite = fourty;
		}
		else {
			bg.sprite = fifty;
		}
	}
}
