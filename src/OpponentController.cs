/*
 * Moves the opponent car along x from position updates. SetCarInformation records the current
 * position as the start plus a target, and FixedUpdate interpolates toward that target for 0.16 s,
 * then keeps moving at the reported speed until the next update. The wheels spin with speed, and
 * an on-screen slider tracks x.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpponentController : MonoBehaviour {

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
	public float positionX;
	public float finishtime;
	public float maxSpeed;
	public bool readyToStart;
	public bool gameStarted;

	private Vector3 _startPos;
	private Vector3 _destinationPos;
	/// <summary>
	/// Interpolation window in seconds; 0.08 s after an update progress is 0.5, so the car sits
	/// halfway between start and destination.
	/// </summary>
	private float _timePerUpdate = 0.16f;
	private float _lastUpdateTime;

	public float positionY;
	private Slider positionSlider;

	bool lastUpdateStarted;

	void Start()
	{
		readyToStart = false;
		_startPos = transform.position;
		_destinationPos = transform.position;
		positionY = transform.position.y;
		positionSlider = GameObject.FindGameObjectWithTag ("AIPosition").GetComponent<Slider> ();
		positionSlider.value = transform.position.x / 250;
		_lastUpdateTime = Time.time;
	}

    void FixedUpdate() {
		if(gameStarted)
		{
			// Restarts the clock on the first started step so that time spent before the race does
			// not count toward progress.
			if(!lastUpdateStarted)
			{
				lastUpdateStarted = true;
				_lastUpdateTime = Time.time;
			}
			float progress = (Time.time - _lastUpdateTime) / _timePerUpdate;
			if(progress <= 1)
			{
				transform.position = Vector3.Lerp(_startPos, _destinationPos, progress);
			}
			else{
				transform.position += new Vector3(speed * Time.fixedDeltaTime,0,0);
			}
			// Each step rotates the wheels by speed / 3.6 * 0.001 degrees; speed 36 gives 0.01.
			frontWheel.transform.Rotate(new Vector3(0,0,(speed / 3.6f * 0.001f)));
			backWheel.transform.Rotate(new Vector3(0,0,(speed / 3.6f * 0.001f)));
			// The slider shows x / 250, so x = 125 puts it at 0.5.
			positionSlider.value = transform.position.x / 250;
		}      
    }
	public void SetCarInformation(float posX, float spd)
	{
		speed = spd;
		_startPos = transform.position;
		_destinationPos = new Vector3(posX, positionY, 0);
		_lastUpdateTime = Time.time;
	}

}
