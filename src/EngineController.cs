/*
 * Computes engine rpm, the wheel motor's torque cap and its target speed for a car. It also
 * reports skids through the CarController's audio source and particle system. Assaignments must
 * run before the first Update, because it fetches the CarController, body, joints and effects,
 * sets the idle pedal value and calls ConstantCalculations. While the engine runs, each Update
 * eases gasPedalValue toward _gasPedalPosition and then runs Engine. FixedUpdate checks skidding
 * and writes targetTorque and targetAngle into the frontWheel motor. Gear indexes the ratio and
 * angle tables with an offset of one.
 */
using UnityEngine;
using System;

public class EngineController : MonoBehaviour
{
    #region PrivateMembers

    [Header ("Engine")]
    [Range(-1, 5)]
    public int gear;
    public float mingasPedalValue;
    float gasPedalPosition;
    public float gasPedalValue;
    float shiftPedalValue;
    public float breakPedalValue;
    
    public float rpm;
    public float wheelRpm;
    public float transmissionRpm;

    float powerOne;
    float powerTwo;
    float powerThree;
    float maxengineTorque = 363f;
    float maxEngineRotation = 785.25f;
    float powerMax = 247570f;
    float efficiency = 0.6f;
    public float highRpmTorque;

    float rpmMidLine = 5200f;
    public float torqueLowCurveSlope;
    public float torqueHighCurveSlope;

    public float rpmRedLine = 7500f;
    public float rpmIdleLine;

    // Transmission
    float[] GearRatios = new float[] {  3.44f, 0f, 3.79f, 2.32f, 1.62f, 1.27f, 1f, 0.79f };
    float finalDrive = 3.69f;
    
    public float targetTorque;

    //AngularAcceleration
    float[] targetAngles = new float[] {3003f, 0f, -3003f, -4906f, -7025f, -8962f, -11382f,-14407f};
    public float targetAngle;
    
    [Header ("States")]
    public bool engineStarted;
    public bool skidding;
    public bool tutorial;
    
    //------------------------------------------------------------
    
    CarController cc;
    Rigidbody2D rb;
    Transform cOm;
    WheelJoint2D frontWheel;
	WheelJoint2D backWheel;
    JointMotor2D motor2D;
    ParticleSystem ps;

    float tempSpeed;
    float tempRpm;
    bool speedingUp;

    /// <summary>
    /// Centre-of-mass targets: the body origin while accelerating, and 0.5 along local x otherwise.
    /// </summary>
    Vector3 speedingCom = Vector3.zero;
    Vector3 slowingCom = new Vector3 (0.5f,0,0);

    #endregion

    #region PublicMembers

    public float _gasPedalPosition
    {
        get { return gasPedalPosition; }
        set { gasPedalPosition = value; }
    }
    public float _shiftPedalValue
    {
        get { return shiftPedalValue; }
        set { shiftPedalValue = value; }
    }

    #endregion

    //-----------------------------------------------------------------------

    void Start()
    {
    }

    void Update()
    {
        // With the engine off after the player finishes, the motor is driven toward speed 0 with a
        // 2000 torque cap. rpm is then derived from the front wheel's spin only.
        if (engineStarted) {
            gasPedalUpdate();
            Engine();
        } else if (cc.playerFinished) {
            targetTorque = 2000f;
            targetAngle = 0f;
            // Negative joint speed is forward here, so it is negated. Results below 1 rpm,
            // including reverse spin, show as 0.
            rpm = -1f * (frontWheel.jointSpeed / 360) * GearRatios[gear + 1] * 60 * finalDrive;
            if (rpm < 1) {
                rpm = 0;
            }
        }

    }

    //-----------------------------------------------------------------------

    void FixedUpdate()
    {
        // Runs before the motor write, so the skid effects use the joint speeds from the previous
        // physics step.
        Skidding();

        //Wheel Update for Every Gear
        motor2D = frontWheel.motor;
        motor2D.maxMotorTorque = targetTorque;
        motor2D.motorSpeed = targetAngle;
        frontWheel.motor = motor2D;
    }
    //--------------------------------------------------

    public void ConstantCalculations()
    {
        // Same torque polynomial as the engine curve. At rotation 0 and at maxEngineRotation it
        // gives powerOne ≈ 315.3.
        powerOne = powerMax / maxEngineRotation;
        powerTwo = powerMax / Mathf.Pow(maxEngineRotation,2);
        powerThree = powerMax / Mathf.Pow(maxEngineRotation,3);
        
    }

    public void Assaignments()
    {
		cc = transform.GetComponent<CarController>();
        
        rb = cc.rb;
        
        cOm = cc.centerofM;
        
        // Uses the marker's position on the body as the body's center of mass.
        rb.centerOfMass = cOm.localPosition;
        
        frontWheel = cc.frontWheel;
        backWheel = cc.backWheel;
        ps = cc.ps;

        // 1000 / 7500 ≈ 0.133, so idle is 1000 rpm. rpmIdleLine below recovers that 1000.
        mingasPedalValue = 1000 / rpmRedLine;

        gasPedalPosition = mingasPedalValue;
		gasPedalValue = mingasPedalValue;
        rpmIdleLine = mingasPedalValue * rpmRedLine;
        ConstantCalculations();
    }

    public float CalculateTorque(float rpm)
    {
       
        // Efficiency grows with gear: gear 1 gives 0.6, gear 2 0.95, gear 3 1.3, gear 0 0.25, gear
        // -1 −0.1.
        efficiency = 0.6f + (gear - 1) * 0.35f;

        rpm = 0.1047f * rpm;
        float torque = powerOne + powerTwo * rpm - powerThree * Mathf.Pow(rpm, 2f);
        // Example at 0 rpm, gear 1, shift pedal 0: 315.3 × 3.79 × 3.69 × 0.6 × 0.5 ≈ 1322.7.
        torque = torque * GearRatios[gear + 1] * 
            finalDrive * (1 - shiftPedalValue) * efficiency * 0.5f;

        return torque;
    }

    //-------------------------------------------------------------

    public void gasPedalUpdate()
    {
        if (gasPedalPosition > gasPedalValue) {
             // Pedal rises faster than it falls, and stops at the position either way.
             gasPedalValue = Mathf.Lerp(gasPedalValue, 1, Time.deltaTime * 2);
            if (gasPedalValue > gasPedalPosition)
            {
                gasPedalValue = gasPedalPosition;
            }
        } else if (gasPedalPosition < gasPedalValue) {
            // Falling example with deltaTime 0.02: 0.5 becomes 0.5 × 0.98 = 0.49. Rising from 0.2
            // gives 0.2 + 0.8 × 0.04 = 0.232.
            gasPedalValue = Mathf.Lerp(gasPedalValue, 0, Time.deltaTime);
            if (gasPedalValue < gasPedalPosition)
            {
                gasPedalValue = gasPedalPosition;
            }
        }
        
    }

    /// <summary>
    /// Only the target is reset; gasPedalValue drifts down to it through gasPedalUpdate.
    /// </summary>
    public void resetGasPedalPosition()
    {
        _gasPedalPosition = mingasPedalValue;
    }
    //-------------------------------------------------------------

    public void Engine()
    {
        // Before the game starts, rpm follows the pedal alone and the motor holds the wheel at
        // speed 0 with a 250 torque cap.
        if (!cc.gameStarted) {
            rpm = gasPedalValue * rpmRedLine;
            targetTorque = 250;
            targetAngle = 0;
            tempRpm = rpm;
            return;
        } else {
            // Degrees per second divided by 6 equals rpm (360 / 60). It is negated so forward spin
            // is positive.
            wheelRpm = -1 * frontWheel.jointSpeed / 6;
            transmissionRpm = wheelRpm * GearRatios[gear + 1] * finalDrive;
            float torqueLerpTime;
            float angleLerpTime;

            // Acceleration is judged against the x velocity stored at the end of the previous
            // Engine call.
            if (rb.velocity.x > tempSpeed) {
                speedingUp = true;
                rb.centerOfMass = Vector3.Lerp(rb.centerOfMass, speedingCom, Time.deltaTime * 5);
                torqueLerpTime = Time.deltaTime * 10;
                angleLerpTime = Time.deltaTime;
            } else {
                torqueLerpTime = Time.deltaTime * 15;
                angleLerpTime = Time.deltaTime * 0.1f;
                speedingUp = false;
                rb.centerOfMass = Vector3.Lerp(rb.centerOfMass, slowingCom, Time.deltaTime * 5);
            }

            // Stopped or reversing wheels: rpm jumps straight to pedal rpm plus transmission rpm,
            // without smoothing.
            if (wheelRpm < 1)
            {
                rpm = gasPedalValue * rpmRedLine + transmissionRpm;
                tempRpm = rpm;
            }
            else if (transmissionRpm < tempRpm)
            {
                // When the wheels lag the engine while still accelerating, rpm sinks toward them
                // very slowly (0.1 × deltaTime). Otherwise it sinks at 5 × deltaTime.
                if (speedingUp)
                {
                    rpm = Mathf.Lerp(rpm, transmissionRpm, Time.deltaTime * 0.1f);
                }
                else
                {
                    rpm = Mathf.Lerp(rpm, transmissionRpm, Time.deltaTime * 5);
                }
            }
            else
            {
                // When the wheels outrun the engine, rpm rises toward them at 10 × deltaTime.
                rpm = Mathf.Lerp(rpm, transmissionRpm, Time.deltaTime * 10);
            }

            float _targetTorque = CalculateTorque(rpm);

            // Both values use the rates chosen above. While slowing, torque settles faster (15
            // versus 10) and the target speed settles slower (0.1 versus 1).
            targetTorque = Mathf.Lerp(targetTorque, _targetTorque, torqueLerpTime);
            targetAngle = Mathf.Lerp(targetAngle, targetAngles[gear + 1] * gasPedalValue, angleLerpTime);
            // Stored for the next frame's acceleration test and rpm comparison.
            tempSpeed = rb.velocity.x;
            tempRpm = rpm;
        }
    }

    public void ShiftUp()
    {
        // Shifting needs the shift pedal above 0.95. Gear tops out at 6, the last table entry, and
        // ShiftDown stops at 0, so reverse is never reached by shifting.
        if (gear < 6 && shiftPedalValue > 0.95f)
        {
            gear += 1;
            cc.SetGearText(gear);
            // The tutorial is told about the first successful upshift only, since the flag is
            // cleared.
            if (tutorial) {
                GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().GearChanged();
                tutorial = false;
            }
        }
    }

    public void ShiftDown()
    {
        if (gear > 0 && shiftPedalValue > 0.95f)
        {
            gear -= 1;
            cc.SetGearText(gear);
        }
    }

    public void Skidding()
    {
        // A skid ends when the engine stops or the car slows to speed 1, where it is no longer checked.
        if (skidding && (!engineStarted || rb.velocity.x <= 1)) {
            skidding = false;
            cc.aSource.Stop();
            ps.Stop();
        }
        if (engineStarted) {
            if (rb.velocity.x > 1) {
                // A skid means the back joint spins more than 4 degrees per second faster than the
                // front joint.
                if (backWheel.jointSpeed - frontWheel.jointSpeed > 4) {
                    skidding = true;
                } else {
                    skidding = false;
                }
                // Play is called only when the sound is not already playing, so it is not
                // restarted every physics step.
                if (skidding && !cc.aSource.isPlaying) {
                    cc.aSource.Play();
                    ps.Play();
                } else if (!skidding) {
                    cc.aSource.Stop();
                    ps.Stop();

                }
            }
        }
    }

    /// <summary>
    /// Does nothing once the tutorial flag is cleared; otherwise it needs an object tagged Tutorial
    /// with a GameTutorial component.
    /// </summary>
    public void checkTutorialGas()
    {
        if (!tutorial)
            return;
        GameObject.FindWithTag("Tutorial").GetComponent<GameTutorial>().GasPedalPressed();
    }
}
