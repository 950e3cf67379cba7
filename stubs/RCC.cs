// Stand-in for Realistic Car Controller, the vehicle-physics asset that the game builds on: the
// members that the game calls. It drives nothing; a car moves only when its Rigidbody is moved.
using System;
using UnityEngine;

public class RCC_Settings
{
    public static RCC_Settings Instance { get; } = new RCC_Settings();

    public bool useAccelerometerForSteering;
    public bool useSteeringWheelForSteering;
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    /// <summary>The next Update repairs the car, clears this and calls the after-repair handler.</summary>
    public bool repairNow;

    private Action _onNeedRepair;
    private Action _afterRepair;

    public void SetHandlers(Action onNeedRepair, Action afterRepair)
    {
        _onNeedRepair = onNeedRepair;
        _afterRepair = afterRepair;
    }

    public void OnNeedRepairAction()
    {
        _onNeedRepair?.Invoke();
    }

    private void Update()
    {
        if (!repairNow)
            return;
        repairNow = false;
        _afterRepair?.Invoke();
    }
}

/// <summary>A pedal button: pressing while the player holds it.</summary>
public class RCC_UIController : MonoBehaviour
{
    public bool pressing;

    public void Disable()
    {
        pressing = false;
    }
}

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;

    public void SetPlayerCar(GameObject car)
    {
        playerCar = car;
    }
}
