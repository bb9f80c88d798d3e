/*
 * Drives a computer-controlled car along the x axis. Start rolls a random difficulty, resets the
 * race state, sets the progress slider and paints the car from the color, rim and sticker manager
 * singletons. Nothing moves until another script sets gameStarted. After that, FixedUpdate calls
 * MoveCar on every physics step. MoveCar speeds the car up until its x passes levelDistance and
 * then lets it coast to a stop. finishGame stores the time measured from startTime, which this
 * class never sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class AIController : MonoBehaviour {

	public Transform frontWheel;
	public Transform backWheel;
	public SpriteRenderer body;
	public SpriteRenderer rimsF;
	public SpriteRenderer rimsB;
	public SpriteRenderer breakF;
	public SpriteRenderer breakB;
	public SpriteRenderer discF;
	public SpriteRenderer discB;
	public SpriteRenderer stickerR;

	public float speed;
	public float speedLimit;
	public float midSpeed;
	public float minSpeed;

	public float difficulty;
	public float defaultDifficulty;

	public float time;

	public float acceleration;

	public bool gameStarted;
	private Slider positionSlider;

	public float levelDistance;

	public float startTime;
	public float finishTime;
	public bool aiFinished;

	public int gameMode;

	public float maxSpeed;

	void Start () {

		positionSlider = GameObject.FindGameObjectWithTag ("AIPosition").GetComponent<Slider> ();

		aiFinished = false;
		defaultDifficulty = 2.1f;
		// Reads the inspector value of difficulty before overwriting it. An inspector value of 2
		// adds a random 0.7 to 1.0, giving 2.8 to 3.1, while 0 leaves exactly 2.1.
		difficulty = defaultDifficulty + Random.Range (difficulty * 0.35f, difficulty * 0.5f);
		speed = 0;
		acceleration = difficulty;
		speedLimit = 45;
		midSpeed = speedLimit / 2;
		minSpeed = speedLimit / 4;
		time = 0;
		gameStarted = false;
		// levelDistance must be set and nonzero before Start, because every slider update divides
		// by it.
		positionSlider.value = transform.position.x / levelDistance;
		AssaignColors ();
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void FixedUpdate () {
		if (gameStarted) {
			MoveCar ();
		}
	}

	public void AssaignColors () {
		ColorManager theColorManager = ColorManager.instance;

		// Integer Random.Range excludes its upper bound, so indices run 0 to 13 and paletteColors
		// needs at least 14 entries.
		body.color = theColorManager.paletteColors [Random.Range(0, 14)];
		rimsF.color = theColorManager.paletteColors [Random.Range(0, 14)];
		rimsF.sprite = RimsManager.instance.rimsSprites [Random.Range(0, RimsManager.instance.rimsSprites.Length)];
		// The back rims copy the front rims' color and sprite so both wheels match, and brakes and
		// discs are paired the same way below.
		rimsB.color = rimsF.color;
		rimsB.sprite = rimsF.sprite;
		breakF.color = theColorManager.paletteColors [Random.Range(0, 14)];
		breakB.color = breakF.color;
		discF.color = theColorManager.paletteColors [Random.Range(0, 14)];
		discB.color = discF.color;
		stickerR.color = theColorManager.paletteColors [Random.Range(0, 14)];
		stickerR.sprite = StickerManager.instance.stickerSprites [Random.Range(0, StickerManager.instance.stickerSprites.Length)];
	}

	public void MoveCar () {

		if (transform.position.x > levelDistance) {
			if (speed > 0) {
				// Past levelDistance the car loses 0.2 speed per physics step while it is still
				// positive, and the slider is no longer updated.
				speed -= 0.2f;
				frontWheel.transform.Rotate (new Vector3 (0, 0, -(float)(speed / 3.6) * 0.001f));
				backWheel.transform.Rotate (new Vector3 (0, 0, -(float)(speed / 3.6) * 0.001f));
			} else {
				speed = 0;
				frontWheel.transform.Rotate (new Vector3 (0, 0, (float)(speed / 3.6) * 0.001f));
				backWheel.transform.Rotate (new Vector3 (0, 0, (float)(speed / 3.6) * 0.001f));
			}

			transform.position += new Vector3 (speed * Time.smoothDeltaTime, 0, 0);

		} else {

			// Speed is not integrated. It is recomputed as acceleration times total driving time,
			// and acceleration shrinks as speed nears speedLimit. With difficulty 3, speed 20 and
			// time 10, acceleration is 3 - 20/45 ≈ 2.56, so the new speed is about 25.6.
			acceleration = difficulty - speed / speedLimit;
			time += Time.smoothDeltaTime;
			speed = acceleration * time;

			transform.position += new Vector3 (speed * Time.smoothDeltaTime, 0, 0);
			frontWheel.transform.Rotate (new Vector3 (0, 0, (float)(speed / 3.6) * 0.001f));
			backWheel.transform.Rotate (new Vector3 (0, 0, (float)(speed / 3.6) * 0.001f));
			positionSlider.value = transform.position.x / levelDistance;
		}
		// maxSpeed keeps the largest speed * 3.6 seen, while driving and while coasting.
		if (maxSpeed < speed * 3.6f) {
			maxSpeed = speed * 3.6f;
		}
	}

	public void finishGame () {
		finishTime = Time.time;
		// Turns the absolute Time.time into seconds elapsed since startTime.
		finishTime = finishTime - startTime;
		aiFinished = true;
	}
}
