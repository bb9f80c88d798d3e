/*
 * Runs the player car's HUD and engine start on top of an EngineController. Start wires the wheel
 * joints, the audio source and the gear label. Update refreshes the progress slider, the speed
 * readout, the top speed and the rpm needle, and in multiplayer it broadcasts position about six
 * times a second. StartEngine runs a coroutine that cranks and settles the rpm, marks the engine
 * running, then starts the countdown for the current scene's race mode. finishGame records the
 * elapsed time and top speed and reports them for online and LAN races.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

public class CarController : MonoBehaviour {

  /*Audio Clips*/

  [Header("Audio")]
  public AudioSource aSource;
  public AudioClip engineStartClip;
  public AudioClip shiftGearClip;




  /*Car Components*/
  [Header("Car Parts")]
  public JointMotor2D motor2d;
  public Transform centerofM;
  public WheelJoint2D frontWheel;
  public WheelJoint2D backWheel;
  public Collider2D frontWheelCollider;
  public Collider2D backWheelCollider;
  public Rigidbody2D rb;
  public Rigidbody2D backWheelRb;
  public Rigidbody2D frontWheelRb;
  
  /*Gear Variables*/
  [Header("Gear Variables")]
  public Text gearText;
  public int layerMask = 1 << 8;
  public Text speadText;

  /* OTHERS*/
  [Header("Others")]
  public Slider positionSlider;
  public float levelDistance;
  public EngineController engineControl;
  public ParticleSystem ps;
  public Image rpmImg;
  WheelJoint2D[] wheelJoints = new WheelJoint2D[2];
  public float speed;
  public float rpm;
  public bool gameStarted;
  public float startTime;
  public float finishTime;
  public bool playerFinished;
  public float maxSpeed;
  public bool readyTostart;
  bool engineStarting;


  /*Multiplayer Vars*/
  public bool isMultiplayer;
  float _nextBroadcastTime;
	// Use this for initialization
	void Start () {
    playerFinished = false;
    rb.centerOfMass = centerofM.localPosition;

    // Overrides the inspector wheel fields: the first WheelJoint2D on this object becomes the
    // front wheel and the second the back, so component order matters and at least two joints are
    // required.
    wheelJoints = gameObject.GetComponents<WheelJoint2D>();
    aSource = gameObject.GetComponent<AudioSource>();
    frontWheel = wheelJoints[0];
    backWheel = wheelJoints[1];
    engineControl.Assaignments();
    SetGearText(engineControl.gear);
    
	}
	
	// Update is called once per frame
	void Update () {
    if (Time.time > _nextBroadcastTime && isMultiplayer) {
      
      SendCarUpdate();
      _nextBroadcastTime = Time.time + 0.16f;
    }
    // Progress is x position over levelDistance, clamped to 0..1; e.g. x 250 with levelDistance
    // 1000 gives 0.25.
    positionSlider.value = Mathf.Clamp(transform.position.x / levelDistance, 0f, 1f);
    // The cached rpm drives the needle at 96 - rpm*0.024 degrees: 0 rpm points at 96°, 4000 rpm at
    // 0° and 7000 rpm at -72°.
    rpm = engineControl.rpm;
    // Multiplying m/s by 3.6 gives km/h, floored; e.g. 12.5 m/s shows 45.
    speed = Mathf.FloorToInt(rb.velocity.x * 3.6f);

    // Reversing gives negative speeds, which leave the readout and maxSpeed unchanged.
    if (speed >= 0) {
      speadText.text = speed.ToString();
      if (maxSpeed < speed) {
        maxSpeed = speed;
      }
    }
    

  //rotate rpm indicator
    rpmImg.transform.localEulerAngles = new Vector3(0, 0, 96 - (rpm * 0.024f));
	}
  public void SetGearText(int gearNumber) {
    // The shift sound plays only once the engine runs, so the call from Start is silent unless
    // engineStarted is already set.
    if(engineControl.engineStarted) {
      aSource.PlayOneShot(shiftGearClip, 0.8f);
    }
    switch (gearNumber) {
      case -1:
        gearText.text = "R"; break;
      case 0:
        gearText.text = "N"; break;
      case 1:
        gearText.text = "1"; break;
      case 2:
        gearText.text = "2"; break;
      case 3:
        gearText.text = "3"; break;
      case 4:
        gearText.text = "4"; break;
      case 5:
        gearText.text = "5"; break;
      default:break;
    }
  }
  public void StartEngine() {
    // Starting is allowed only with the shift pedal exactly at 1 or the gear in neutral (0).
    if (engineControl._shiftPedalValue == 1f || engineControl.gear == 0) {

      // Guards against restarting a running engine or one that is already starting.
      if (!engineControl.engineStarted && !engineStarting) {
        engineStarting = true;
        aSource.PlayOneShot(engineStartClip, 0.8f);
        StartCoroutine(EngineFirstStart());
      }
    }
      
    }

  IEnumerator EngineFirstStart() {
    
    yield return new WaitForSeconds(0.75f);
      // Rpm moves toward 7000 by a deltaTime*2 fraction of the remaining gap each frame and stops
      // once it reaches 3500.
      while (engineControl.rpm < 3500)
      {
        engineControl.rpm = Mathf.Lerp(engineControl.rpm, 7000f, Time.deltaTime * 2);
        yield return null;
      }
      // Then rpm eases toward 700, which it approaches but never passes, so this loop ends once
      // rpm is 1000 or below.
      while (engineControl.rpm > 1000)
      {
        engineControl.rpm = Mathf.Lerp(engineControl.rpm, 700, Time.deltaTime);
        yield return null;
      }
    // Idle rpm is the minimum gas pedal fraction times the redline; e.g. 0.1 and 8000 give 800.
    engineControl.rpm = engineControl.mingasPedalValue * engineControl.rpmRedLine;
    engineControl.engineStarted = true;
    engineStarting = false;
    yield return new WaitForSeconds(1f);
    // The build index picks the race flow: 1 is quick race or tutorial, 2 online, 3 LAN; any other
    // scene starts nothing.
    switch (SceneManager.GetActiveScene().buildIndex) {
      case 1:
        if (PlayerPrefs.GetInt("Tutorial") == 0) {
          GameController.instance.StartQuickRaceCountDown();
        } else {
          GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().EngineStarted();
        }
        break;
      case 2: readyTostart = true;
        GameController.instance.StartOnlineRaceCountDown();
        OnlineMultiManager.Instance.BroadCastReadyMessage();
        break;
      case 3: readyTostart = true;
        GameController.instance.StartLanRaceCountDown();
        NearbyMessageListener.sInstance.BroadCastReadyMessage();
        break;
    
    }
  }
  public void EngineOff() {
    engineControl.engineStarted = false;
  }


  public void finishGame() {

    finishTime = Time.time; //countTime
    finishTime = finishTime - startTime;
    gameStarted = false;
    EngineOff();
    playerFinished = true;
    
    // Only online (2) and LAN (3) scenes report the result; in other scenes the car just stops.
    if (SceneManager.GetActiveScene().buildIndex == 2) {
      GameController.instance.OnlinePlayerFinishRace(finishTime, maxSpeed);
    }

    else if (SceneManager.GetActiveScene().buildIndex == 3) {
      GameController.instance.LocalPlayerFinishRace(finishTime, maxSpeed);
    }
  }

  public void SendCarUpdate() {
    // Only x position and x velocity are sent; game modes other than 1 and 2 send nothing.
    if (GameController.instance.gameMode == 1) {
      OnlineMultiManager.Instance.BroadCastMyPositionData(transform.position.x, rb.velocity.x);
    }

    else if (GameController.instance.gameMode == 2) {
      NearbyMessageListener.sInstance.BroadCastMyPositionData(transform.position.x, rb.velocity.x);
    }
  }
}
