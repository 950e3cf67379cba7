/*
 * Turns a chosen control scheme into the two steering flags in RCC_Settings, so that at most one
 * of the wheel and accelerometer modes is on at a time.
 */
using UnityEngine;

public class CarControlManager : MonoBehaviour
{
    public void SetCarControl(CarControlType controlType)
    {
        // BUTTONS is the case that sets both flags to false. Any other value leaves both flags
        // unchanged.
        switch (controlType)
        {
            case CarControlType.WHEEL:
                RCC_Settings.Instance.useAccelerometerForSteering = false;
                RCC_Settings.Instance.useSteeringWheelForSteering = true;
                break;
            case CarControlType.BUTTONS:
                RCC_Settings.Instance.useAccelerometerForSteering = false;
                RCC_Settings.Instance.useSteeringWheelForSteering = false;
                break;
            case CarControlType.ACCELERATION:
                RCC_Settings.Instance.useAccelerometerForSteering = true;
                RCC_Settings.Instance.useSteeringWheelForSteering = false;
                break;
        }
    }
}
