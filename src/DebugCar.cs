/*
 * Drives a 2D car from two UI sliders. Each Update eases the applied gas value toward the gas
 * slider and reads the shift slider. It then shows wheel joint readings and a skid flag, and
 * recomputes engine rpm, motor speed and wheel torque in EngineUpdate. FixedUpdate copies that
 * torque and speed onto the first wheel joint's motor, so physics uses the values from the latest
 * Update. Start runs ConstantCalculations before fetching the joints. The object needs at least
 * two WheelJoint2D components, taken in component order as front and back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DebugCar : MonoBehaviour
{
    WheelJoint2D frontWheel;
    WheelJoint2D backWheel;
	/// <summary>
	/// Replaced in Start by the array GetComponents returns; its first two entries become
	/// frontWheel and backWheel.
	/// </summary>
	WheelJoint2D[] wheelJoints = new WheelJoint2D[2];
    JointMotor2D motor2D;
	Rigidbody2D rb;

    public Slider gasSlider;
    public Slider shiftPedalSlider;
    public Image rpmImg;

    //----------------------------------------
    float mingasPedalValue;

    /// <summary>
    /// Equals maxRpm times the 0.1047 rpm-to-radians-per-second factor used in CalculateTorque:
    /// 7500 × 0.1047 = 785.25.
    /// </summary>
    float maxEngineRotation = 785.25f;
    float maxRpm = 7500f;
    float powerMax = 247570f;
    // Transmission
    float[] GearRatios = new float[] { 3.44f, 0f, 3.79f, 2.32f, 1.62f, 1.27f, 1f, 0.79f };
    float finalDrive = 3.69f;
    float tireRadius = 0.35f;
    //Torque
    float powerOne;
    float powerTwo;
    float powerThree;
    float efficiency = 0.35f;
    float minVelocity;
    //AngularAcceleration
    float[] targetAngles = new float[] { 1200f, 0f, -3217f, -2968f, -4380f, -6166f, -7841f };
    
    // Engine Values
    [Range(-1, 5)]
    [Header("Dynamic Values")]
    public int gear;
    public float currentEnginePower;
    public float currentEngineRpm;
    public float currentEngineTorque;
    public float currentWheelTorque;
    public float currentWheelRpm;
    public float targetWheelRpm;

    //Wheel Values
    public float targetWheelAngle;
    public float gasPedalValue;
    public float shiftPedalValue;
    public float temptorque;
    public Text frontWheelAngleText;
    public Text backWheelAngleText;
    public Text skiddingText;

    //-------------------------------------------------------------

    void Start()
    {
        // Runs first because it sets the idle pedal value, the torque coefficients, minVelocity
        // and the Rigidbody2D that EngineUpdate reads.
        ConstantCalculations();

        wheelJoints = gameObject.GetComponents<WheelJoint2D>();
        frontWheel = wheelJoints[0];
        backWheel = wheelJoints[1];
    }

    //------------------------------------------------------------

    public void ResetGasSlider () {
        StartCoroutine(resetGasSlider());
    }

    /// <summary>
    /// Lowers the slider by 0.02 each frame until it is at or below the idle value of 0.1.
    /// </summary>
    IEnumerator resetGasSlider () {
        while (gasSlider.value > mingasPedalValue) {
            gasSlider.value -= 0.02f;
            yield return null;
        }
    }

    /// <summary>
    /// After 0.2 s, lowers the applied gas by 0.01 per second until it is at or below the slider.
    /// gasPedal starts one of these on every frame the slider sits below the value, so several can
    /// run at once and their decrements add up.
    /// </summary>
    IEnumerator reduceGas () {
        yield return new WaitForSeconds(0.2f);
        while (gasPedalValue > gasSlider.value) {
            gasPedalValue -= Time.deltaTime * 0.01f;
            yield return null;
        }
    }

    public void ConstantCalculations()
    {
		rb = gameObject.GetComponent<Rigidbody2D>();

        // GasPedalCalculation
        gear = 0;
		shiftPedalValue = shiftPedalSlider.value;

        // With x in rad/s, torque = P/w + P/w²·x − P/w³·x². At x = 0 and at x = w this gives P/w ≈
        // 315.3.
        powerOne = powerMax / maxEngineRotation;
        powerTwo = powerMax / Mathf.Pow(maxEngineRotation, 2);
        powerThree = powerMax / Mathf.Pow(maxEngineRotation, 3);

        // 750 / 7500 = 0.1, so the pedal's floor corresponds to 750 rpm.
        mingasPedalValue = 750 / maxRpm;

        // 0.35 × 785.25 / (3.79 × 3.69) ≈ 19.65. EngineUpdate uses 10% of this, about 1.97, as the
        // slow-speed threshold.
        minVelocity = (tireRadius * maxEngineRotation) / (GearRatios[2] * finalDrive);

    }

    //----------------------------------------

    public float CalculateTorque(float rpm)
    {
        rpm = 0.1047f * rpm;
        float torque = powerOne + powerTwo * rpm - powerThree * Mathf.Pow(rpm, 2f);
        currentEngineTorque = torque;
        // The pre-gearing torque is kept in currentEngineTorque. Example at 0 rpm, gear 1, shift
        // pedal 0: 315.3 × 0.35 × 3.79 × 3.69 × 0.5 ≈ 771.6. Gear 0 always yields 0 because its
        // ratio is 0, and a fully pressed shift pedal also yields 0.
        torque = currentEngineTorque * efficiency * GearRatios[gear + 1] * 
            finalDrive * (1 - shiftPedalValue) * 0.5f;

        return torque;
    }

    //----------------------------------------

    public void gasPedal()
    {
        // The applied value rises at 1 per second and is clamped to the slider. Falling is left to
        // the reduceGas coroutine.
        if (gasSlider.value > gasPedalValue) {
             gasPedalValue += Time.deltaTime;
            if (gasPedalValue > gasSlider.value)
            {
                gasPedalValue = gasSlider.value;
            }
        } else if (gasSlider.value < gasPedalValue)
        {
            StartCoroutine(reduceGas());
        }

    }

    //------------------------------------------------------------

    void Update()
    {
        gasPedal();

		shiftPedalValue = shiftPedalSlider.value;

         // Shows the front joint's reaction torque and the back joint's speed.
         frontWheelAngleText.text = frontWheel.reactionTorque.ToString();
         backWheelAngleText.text = backWheel.jointSpeed.ToString();

            EngineUpdate();

         // Counts as skidding when the back joint spins more than 3 degrees per second faster than
         // the front joint.
         if (backWheel.jointSpeed - frontWheel.jointSpeed > 3) {
            skiddingText.text = "TRUE";
         } else {
            skiddingText.text = "FALSE";
         }
    }

    //---------------------------------------------------------------

    void FixedUpdate()
    {
        //Wheel Update for Every Gear
        motor2D = frontWheel.motor;
        // Physics reads the torque cap and speed computed in the last Update; the motor is applied
        // to the front joint only.
        motor2D.maxMotorTorque = currentWheelTorque;
        motor2D.motorSpeed = targetWheelAngle;
        frontWheel.motor = motor2D;
    }

    public void EngineUpdate()
    {
        // Gears -1 to 5 share one branch. The needle angle 96 − rpm × 0.024 sweeps from 96° at 0
        // rpm to −84° at 7500 rpm.
        switch (gear)
        {
            case 0:
                currentEngineRpm = gasPedalValue * maxRpm;
                // Joint speed is in degrees per second, so /360 × 60 gives wheel rpm. The neutral
                // ratio of 0 makes this value 0.
                currentWheelRpm = Mathf.Abs(frontWheel.jointSpeed) / 360 * GearRatios[gear + 1] * finalDrive * 60;
                rpmImg.transform.localEulerAngles = new Vector3 (0,0,96 - currentEngineRpm * 0.024f);
                currentWheelTorque = 0f;
                break;
            case -1:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                //Front one is considered to be backwheel
                if (rb.velocity.x < minVelocity * 0.1f)
                {
                    // Below about 1.97 units/s, engine rpm is the pedal rpm minus the geared front
                    // wheel rpm, clamped to 750–7500.
                    currentWheelRpm = Mathf.Abs(frontWheel.jointSpeed) / 360 * GearRatios[gear + 1] * finalDrive * 60;
                    currentEngineRpm = gasPedalValue * maxRpm - currentWheelRpm;
                    currentEngineRpm = Mathf.Clamp(currentEngineRpm, mingasPedalValue * maxRpm, maxRpm);
                    rpmImg.transform.localEulerAngles = new Vector3(0,0,96 - currentEngineRpm * 0.024f);
                }
                else
                {
                    // At speed, engine rpm follows the back wheel's geared rpm directly, with no
                    // clamp.
                    currentWheelRpm = Mathf.Abs(backWheel.jointSpeed) / 360 * GearRatios[gear + 1] * finalDrive * 60;
                    currentEngineRpm = currentWheelRpm;
                    rpmImg.transform.localEulerAngles = new Vector3(0,0,96 - currentWheelRpm * 0.024f);
                }
                // For gear 1 the motor target is −3217 × gas, the negative sign matching the
                // forward gears' entries.
                targetWheelAngle = targetAngles[gear + 1] * gasPedalValue;
                currentWheelTorque = CalculateTorque(currentEngineRpm);
                break;
        }

    }
}
