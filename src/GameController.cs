/*
 * Coordinates a play session across the garage, the active car, fuel, ads and saved progress.
 * Start_C loads PlayerData first, restores the saved car and control scheme, wires each car's
 * damage, repair and tank callbacks, and shows the banner after one second. The first play, every
 * fifth replay and every refuel go through showInterstitial before continuing. Pause, refuel and
 * menu paths freeze the current car by making it kinematic and stopping repair checks, and resume
 * paths undo both. Collecting tanks unlocks cars in turn, and each unlock freezes time until a
 * popup handler restores it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController : MonoBehaviour
{
    [SerializeField]
    private GameViewController _gameViewController;
    [SerializeField]
    private List<CarController> _cars;
    [SerializeField]
    private RCC_Camera _carCamera;
    [SerializeField]
    private List<Transform> _carPositions;
    [SerializeField]
    private CarControlManager _carControlManager;
    [SerializeField]
    private CarController _currentCarController;
    [SerializeField]
    private AdmobManager _admobManager;
    [SerializeField]
    private FuelController _fuelController;
    [SerializeField]
    private SoundsController _soundsController;
    [SerializeField]
    private RefuelView _refuelView;

    /// <summary>
    /// Holds the car shown in the garage, which may be a locked car. PlayerData.CarIndex only ever
    /// receives unlocked indices.
    /// </summary>
    private int _viewCarIndex;
    private int _restartCount;
    private bool _fromCarUnlocked;

    private bool firstInterstitialShown;

    private void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start()
    {
        StartCoroutine(Start_C());
    }

    private IEnumerator Start_C()
    {
        PlayerData.LoadSavedData();
        _viewCarIndex = PlayerData.CarIndex;
        _carControlManager.SetCarControl(PlayerData.ControlType);
        _gameViewController.ShowCar(PlayerData.CarIndex, false);
        _gameViewController.UpdateControlType(PlayerData.ControlType);
        _gameViewController.SetTanksCountText(PlayerData.CollectedTanks.ToString());
        _fuelController.SetCompletAction(OnFuelEnd);
        foreach (CarController car in _cars)
        {
            car.SetDamageHandlers(OnCarDamage, OnCarRepair);
            car.SetCollectHandler(OnTankCollect);
        }

        yield return new WaitForSeconds(1f);
        _admobManager.ShowBanner();
    }

    private void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowPreClose();
        }

        if(Input.GetKeyDown(KeyCode.Space))
        {
            _currentCarController.gameObject.SetActive(!_currentCarController.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// PlayerPrefs writes from the PlayerData setters are flushed to storage when the app pauses.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
            PlayerPrefs.Save();
    }
    
    /// <summary>
    /// The car is activated and placed before any ad wait. Only the first press in each app run
    /// shows an interstitial.
    /// </summary>
    public void OnPlayButtonClick()
    {
        ActivateCurrentCar();
        if (!firstInterstitialShown)
        {
            firstInterstitialShown = true;
            StartCoroutine(showInterstitial(Play));
        }
        else
        {
            Play();
        }
    }

    /// <summary>
    /// Sets the controller's repair flag, then lifts the car and puts it back on the ground through
    /// CarController.Reset.
    /// </summary>
    public void RepairCar()
    {
        _currentCarController.RepairMesh();
        _currentCarController.Reset();
    }

    public void ScrollCars(int delta)
    {
        // Wraps at both ends: from index 0 a delta of -1 gives 5, and from 5 a delta of +1 gives
        // 0. A delta that overshoots by more than one still lands on the far end rather than on
        // the remainder.
        if(_viewCarIndex + delta < 0)
        {
            _viewCarIndex = Constants.CARS_COUNT - 1;
        }
        else if(_viewCarIndex + delta > Constants.CARS_COUNT - 1)
        {
            _viewCarIndex = 0;
        }
        else
        {
            _viewCarIndex += delta;
        }

        // Indices above UnlockedCarIndex are locked, and car i needs CAR_UNLOCK_POINTS[i - 1]
        // tanks; for example, car 2 shows 20. Index 0 is never locked because UnlockedCarIndex is
        // never below 0.
        bool showLocked = _viewCarIndex > PlayerData.UnlockedCarIndex;
        string message = string.Empty;
        if (showLocked)
            message = string.Format(Constants.LOCKED_CAR_TEXT_FORMAT, Constants.CAR_UNLOCK_POINTS[_viewCarIndex - 1]);
        _gameViewController.ShowCar(_viewCarIndex, showLocked, message);
        if(!showLocked)
            PlayerData.CarIndex = _viewCarIndex;
    }

    public void SwitchCarControl(int controlType)
    {
        // The int is cast straight to the enum. The scheme is then applied to RCC, shown in the UI
        // and saved.
        CarControlType ctrlType =(CarControlType)controlType;
        _carControlManager.SetCarControl(ctrlType);
        _gameViewController.UpdateControlType(ctrlType);
        PlayerData.ControlType = ctrlType;
    }

    public void Pause()
    {
        _gameViewController.ShowPauseScreen();
        _gameViewController.SetGarageViewVisible(true);
        _gameViewController.SetGamePlayCameraEnabled(false);
        _currentCarController.SetIsKinematic(true);
        _currentCarController.SetCheckForRepair(false);
        _fuelController.Pause();
        _admobManager.ShowBanner();
        _gameViewController.DisableGasInput();
        _gameViewController.DisableBrakeButton();
    }

    public void Resume()
    {
        _gameViewController.ShowGamePlayScreen();
        _gameViewController.SetGarageViewVisible(false);
        _gameViewController.SetGamePlayCameraEnabled(true);
        _currentCarController.SetIsKinematic(false);
        _currentCarController.SetCheckForRepair(true);
        _fuelController.Resume();
        _admobManager.HideBanner();
    }

    public void Replay()
    {
        ActivateCurrentCar();
        // Every fifth replay resets the counter and shows an interstitial; the other replays start
        // at once.
        _restartCount++;
        if (_restartCount >= 5)
        {
            _restartCount = 0;
            StartCoroutine(showInterstitial(Play));
        }
        else
            Play();
    }

    public void OnMoreGamesButtonClick()
    {
        Application.OpenURL(Constants.MORE_GAMES_URL);
    }

    public void MenuFromGame()
    {
        _gameViewController.ShowGarageScreen();
        _carCamera.playerCar = null;
        _currentCarController.SetActive(false);
        _fuelController.Pause();
        _gameViewController.DisableGasInput();
        _gameViewController.DisableBrakeButton();
    }

    /// <summary>
    /// The car stays frozen until the ad path finishes. The fuel gauge then starts again from full.
    /// </summary>
    public void OnRefuelContinue()
    {
        Action afterCompletAd = () =>
        {
            _currentCarController.SetIsKinematic(false);
            _currentCarController.SetCheckForRepair(true);
            _gameViewController.ShowGamePlayScreen();
            _fuelController.StartTimer();
            _admobManager.HideBanner();
        };
        StartCoroutine(showInterstitial(afterCompletAd));
    }

    public void GarageFromCarUnlocked()
    {
        // Time was frozen when the unlock popup opened, so it is restored before the game returns
        // to the garage, where the new car is shown and selected.
        Time.timeScale = 1f;
        _gameViewController.HideCarUnlockedPopup();
        _gameViewController.SetGarageViewVisible(true);
        _gameViewController.SetGamePlayCameraEnabled(false);
        _currentCarController.SetIsKinematic(true);
        _currentCarController.SetCheckForRepair(false);
        _fromCarUnlocked = true;
        MenuFromGame();
        _gameViewController.ShowCar(PlayerData.UnlockedCarIndex, false);
        PlayerData.CarIndex = PlayerData.UnlockedCarIndex;
        _admobManager.ShowBanner();
    }

    public void OnCarUnlockPopupDismiss()
    {
        Time.timeScale = 1f;
        _gameViewController.HideCarUnlockedPopup();
    }

    /// <summary>
    /// The banner hides at once, but the gameplay screen and fuel drain start one second later.
    /// </summary>
    private void Play()
    {
        StartCoroutine(waitAndAct(1f, () =>
        {
            _gameViewController.ShowGamePlayScreen();
            _gameViewController.SetGarageViewVisible(false);
            _gameViewController.SetGamePlayCameraEnabled(true);
            _fuelController.Resume();
        }));

        _admobManager.HideBanner();
    }

    private void ActivateCurrentCar()
    {
        // Picks the car by its saved index and a random spawn point. Integer Random.Range excludes
        // Count, so any point can be chosen and the index stays in range.
        _currentCarController = _cars[PlayerData.CarIndex];
        _currentCarController.SetActive(true);
        _currentCarController.SetCarPosition(_carPositions[UnityEngine.Random.Range(0, _carPositions.Count)]);
        _currentCarController.SetCheckForRepair(true);
        _currentCarController.SetIsKinematic(false);
        _carCamera.SetPlayerCar(_currentCarController.gameObject);
        _carCamera.enabled = true;
    }

    /// <summary>
    /// FuelController calls this when the gauge empties. The car stays frozen until
    /// OnRefuelContinue runs.
    /// </summary>
    private void OnFuelEnd()
    {
        _gameViewController.ShowRefuelScreen();
        _refuelView.StartRefuel();
        _currentCarController.SetIsKinematic(true);
        _currentCarController.SetCheckForRepair(false);
        _admobManager.ShowBanner();
    }

    private void Rate()
    {
        Time.timeScale = 1f;
        AudioListener.volume = 1f;
        GoogleAnalytics.Instance.LogEvent("Back Screen", "Rate Clicks");
        Application.OpenURL(string.Format(Constants.APP_URL_Format, Application.bundleIdentifier));
    }

    private void PreCloseYesButtonCLick()
    {
        GoogleAnalytics.Instance.LogEvent("Back Screen", "Yes Clicks");
        Application.Quit();
    }

    private void PreCloseNoButtonClick()
    {
        GoogleAnalytics.Instance.LogEvent("Back Screen", "No Clicks");
        AudioListener.volume = 1f;
    }

    private void ShowPreClose()
    {
        GoogleAnalytics.Instance.LogEvent("BackScreen", "Opened");
        _gameViewController.ShowPreClosePopup(PreCloseYesButtonCLick, PreCloseNoButtonClick, Rate);
        // Audio is muted while the popup is open; the No and Rate paths set the volume back to 1.
        AudioListener.volume = 0f;
    }
    
    private void OnCarDamage()
    {
        _gameViewController.SetRepairButtonActive(true);
    }

    private void OnCarRepair()
    {
        _gameViewController.SetRepairButtonActive(false);
    }

    private void OnTankCollect(GameObject tank)
    {
        _gameViewController.ShowFuelCollected();
        tank.SetActive(false);
        // Stores the tank's object name as a collected flag. SpreadCollectable hides objects whose
        // flag is set on the next load.
        PlayerPrefs.SetInt(tank.name, 1);

        PlayerData.CollectedTanks++;
        _gameViewController.SetTanksCountText(PlayerData.CollectedTanks.ToString());

        // Example: with UnlockedCarIndex 0 and 5 tanks, car 1 unlocks and the popup gets sprite
        // index 0. Once the index reaches 5, the length check stops any further unlocks.
        if(PlayerData.UnlockedCarIndex <= Constants.CAR_UNLOCK_POINTS.Length - 1 && 
            PlayerData.CollectedTanks >= Constants.CAR_UNLOCK_POINTS[PlayerData.UnlockedCarIndex])
        {
            PlayerData.UnlockedCarIndex++;
            _gameViewController.ShowCarUnlockedPopup(PlayerData.UnlockedCarIndex - 1);
            Time.timeScale = 0f;
        }
        _soundsController.FuelCollect();
    }

    private IEnumerator showInterstitial(Action afterShow)
    {
        var time = Time.time;
        _gameViewController.ShowLoadingScreen();
        // Polls once per frame until the interstitial is ready or two seconds pass. The show call
        // and afterShow run in either case.
        while (!_admobManager.IsInterstitialReady && Time.time - time < 2.0f)
            yield return null;

        _gameViewController.HideLoadingScreen();

        _admobManager.ShowInterstitial();

        afterShow();
    }

    private IEnumerator waitAndAct(float seconds, Action afterWait)
    {
        yield return new WaitForSeconds(seconds);
        afterWait();
    }
}
