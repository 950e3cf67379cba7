/*
 * Drives one car: it switches the car's Rigidbody, RCC controller and colliders on and off, places
 * the car at spawn points or back on ground tagged "Ground", and puts the follow camera behind it.
 * Several steps run inside a coroutine that waits one physics step, so those transform changes
 * happen after the next fixed update. Update runs a stuck-car timer that calls the controller's
 * need-repair action, and the handlers from SetDamageHandlers switch that check off and back on
 * around a repair. Awake caches the Rigidbody and controller and parks the car, so it must run
 * before the other calls.
 */
using System;
using System.Collections;
using UnityEngine;

public class CarController : MonoBehaviour
{
    [SerializeField]
    private Transform _carTransform;
    [SerializeField]
    private Transform _carCameraTransform;
    [SerializeField]
    private Transform _rayCastTransform;
    [SerializeField]
    private RCC_CarControllerV3 _controller;
    [SerializeField]
    private float _timeToWaitForRepair = 3f;

    public RCC_CarControllerV3 Controller { get { return _controller; } }

    private Vector3 _camPosition;
    private Quaternion _camRotation;

    private Vector3 _startPosition;

    private Quaternion _startRotation;

    /// <summary>
    /// SetEnabled(false) saves the car's position here and SetEnabled(true) restores it.
    /// Vector3.zero means nothing has been saved, and then the restore is skipped.
    /// </summary>
    private Vector3 _position;
    private float _repairTimer;
    private bool _checkForRepair;

    private Rigidbody _rigidBody;

    private Action<GameObject> onTankCollect;

    /// <summary>
    /// Extra delegates are chained onto the caller's handlers before they are passed on. After a
    /// repair, the stuck timer restarts at zero and checking resumes. A need-repair signal stops
    /// the checks.
    /// </summary>
    public void SetDamageHandlers(Action onNeedRepair, Action afterRepair)
    {
        afterRepair += () =>
        {
            _checkForRepair = true;
            _repairTimer = 0;
        };

        onNeedRepair += () => { _checkForRepair = false; };

        Controller.SetHandlers(onNeedRepair, afterRepair);
    }

    public void SetCollectHandler(Action<GameObject> onTankCollect)
    {
        this.onTankCollect = onTankCollect;
    }

    public void SetIsKinematic(bool isKinematic)
    {
        _rigidBody.isKinematic = isKinematic;

    }

    /// <summary>
    /// Kinematic is the inverse of enabled, so a disabled car is frozen and all its child colliders
    /// are off. The position save or restore runs one fixed update later.
    /// </summary>
    public void SetEnabled(bool enabled, bool getAndSetPosition = true)
    {
        SetIsKinematic(!enabled);
        Controller.enabled = enabled;
        Collider[] cols = _carTransform.GetComponentsInChildren<Collider>();
        foreach (Collider c in cols)
            c.enabled = enabled;

        Action afterFixed = () =>
        {
            if (!getAndSetPosition)
                return;

            if (!enabled)
            {
               
                _position = _carTransform.position;
            }
            else if (_position != Vector3.zero)
            {
               
                _carTransform.position = _position;
            }
        };
        StartCoroutine(waitForEndOfFixedUpdate(afterFixed));
    }

    /// <summary>
    /// After one physics step, a 1-unit downward ray checks for ground. If it finds none, the car
    /// is lifted 10 units and dropped onto the Ground hit below it. The car is then held kinematic
    /// for one more step while the camera is placed, and released after that.
    /// </summary>
    public void SetCarPosition(Transform position)
    {
        _carTransform.position = position.position;
        _carTransform.rotation = position.rotation;
       
        StartCoroutine(waitForEndOfFixedUpdate(() =>
        {
            RaycastHit hit;
            if(!Physics.Raycast(_rayCastTransform.position, -Vector3.up, out hit, 1.0f))
            {
                _carTransform.position += Vector3.up * 10f;
                PlaceOnGround();
            }
            SetIsKinematic(true);
            StartCoroutine(waitForEndOfFixedUpdate(() =>
            {
                LookAtCar();
                SetIsKinematic(false);
            }));
        }));
    }

    /// <summary>
    /// Deactivating parks the car 10000 units up with zero velocity and also disables this
    /// component, which stops the repair timer in Update.
    /// </summary>
    public void SetActive(bool active)
    {
        Controller.enabled = active;
        SetIsKinematic(active == false);
        enabled = active;
        if (!active)
        {
            transform.position = Vector3.up * 10000f;
            _rigidBody.velocity = Vector3.zero;
        }
    }

    public void SetCheckForRepair(bool checkForRepair)
    {
        _checkForRepair = checkForRepair;
    }

    public void LookAtCar()
    {
        // Example: a car at (0,0,0) facing +Z puts the camera at (0,2.5,-5).
        _carCameraTransform.position = _carTransform.position -_carTransform.forward * 5 + Vector3.up * 2.5f;
        _carCameraTransform.LookAt(_carTransform);
    }

    /// <summary>
    /// Clear restores these snapshots, so call this first; otherwise Clear writes the fields'
    /// default values.
    /// </summary>
    public void GetDefaultTransform()
    {
        _startPosition = _carTransform.position;
        _startRotation = _carTransform.rotation;
        _camPosition = _carCameraTransform.position;
        _camRotation = _carCameraTransform.rotation;
    }

    public void Clear()
    {
        // The coroutine holds the body kinematic and the controller off for 0.1 seconds while the
        // saved transforms are written.
        StartCoroutine(setRigidbodyKinematic());
        _carTransform.rotation = _startRotation;
        _carTransform.position = _startPosition;
        _carCameraTransform.position = _camPosition;
        _carCameraTransform.rotation = _camRotation;
        _rigidBody.velocity = Vector3.zero;
    }

    public void FaceToTarget(Quaternion rotation)
    {
        _carTransform.rotation = rotation;
    }

    public void RepairMesh()
    {
        Controller.repairNow = true;
    }

    /// <summary>
    /// Lifts the car 1000 units and levels its pitch and roll. It then casts world-space rays
    /// forward, back and down, and each ray that hits Ground moves the car 2 units away from the
    /// hit. The last, downward ray leaves the car 2 units above the ground.
    /// </summary>
    public void Reset()
    {
        _carTransform.GetComponent<Rigidbody>().velocity = Vector3.zero;
        _carTransform.position += Vector3.up * 1000f;
        Vector3 euler = _carTransform.eulerAngles;
        euler.x = 0;
        euler.z = 0;
        _carTransform.rotation = Quaternion.Euler(euler);
        RaycastHit hit;

        if (Physics.Raycast(_carTransform.position, Vector3.forward, out hit) && hit.collider.CompareTag("Ground"))
        {
            _carTransform.position = hit.point + Vector3.back * 2f;
        }

        hit = new RaycastHit();
        if(Physics.Raycast(_carTransform.position, Vector3.back, out hit) && hit.collider.CompareTag("Ground"))
        {
            _carTransform.position = hit.point + Vector3.forward * 2f;
        }

        hit = new RaycastHit();
        if (Physics.Raycast(_carTransform.position, -Vector3.up, out hit) && hit.collider.CompareTag("Ground"))
        {
            _carTransform.position = hit.point + Vector3.up * 2f;
        }
    }

    /// <summary>
    /// The ray has no length limit. A hit on anything not tagged Ground leaves the car where it is.
    /// </summary>
    private void PlaceOnGround()
    {
        RaycastHit hit;
        if(Physics.Raycast(_rayCastTransform.position, -Vector3.up, out hit))
        {
            if(hit.collider.CompareTag("Ground"))
            {
                _carTransform.position = hit.point + Vector3.up;
            }
        }
    }

    private IEnumerator setRigidbodyKinematic()
    {
        Controller.enabled = false;
        _rigidBody.isKinematic = true;
        yield return new WaitForSeconds(0.1f);
        _rigidBody.isKinematic = false;
        Controller.enabled = true;
    }

    private IEnumerator waitForEndOfFixedUpdate(Action afterWait)
    {
        yield return new WaitForFixedUpdate();
        if (afterWait != null)
            afterWait();
    }

    private void Awake()
    {
        _controller = _carTransform.GetComponent<RCC_CarControllerV3>();
        _rigidBody = _carTransform.GetComponent<Rigidbody>();
        SetActive(false);
    }

    private void Update()
    {
        // A kinematic body or disabled checking resets the timer, so time spent paused does not
        // count toward the stuck time.
        if(!_checkForRepair || _rigidBody.isKinematic)
        {
            _repairTimer = 0f;
            return;
        }
        // 0.1 is a squared speed, so the limit is about 0.32 units per second. Once the timer
        // reaches the limit, the repair action is raised every frame until checking is switched
        // off or the car moves.
        if(_rigidBody.velocity.sqrMagnitude <= 0.1f)
        {
            _repairTimer += Time.deltaTime;
            if(_repairTimer >= _timeToWaitForRepair)
            {
                Controller.OnNeedRepairAction();
            }
        }
        else
        {
            _repairTimer = 0;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if(col.CompareTag("RedTank"))
        {
            if (onTankCollect != null)
                onTankCollect(col.gameObject);
        }
    }
}
