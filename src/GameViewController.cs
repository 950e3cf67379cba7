/*
 * Handles the UI for GameController: switching screens, the garage camera and turntable, the car
 * preview, popups and small indicators. ShowScreen keeps a single current CanvasAlpha and hides
 * the previous one before showing the next; Start seeds it with the garage screen. ShowCar
 * likewise keeps one preview car visible by hiding the last index before showing the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameViewController : MonoBehaviour
{
    [SerializeField]
    private UiScreens _uiScreens;
    [SerializeField, Header("UI Components")]
    private GameObject _repairButton;
    [SerializeField]
    private SelectionButton _wheelSelectionButton;
    [SerializeField]
    private SelectionButton _buttonsSelectionButton;
    [SerializeField]
    private SelectionButton _accelerometerSelectionButton;
    [SerializeField]
    private MessageBoxView _messageBox;
    [SerializeField]
    private Text _tanksCountText;
    [SerializeField]
    private Button _playButton;
    [SerializeField]
    private GameObject _carUnlockedPopup;
    [SerializeField]
    private Image _unlockedCarImage;
    [SerializeField]
    private Text _lockedCarText;
    [SerializeField]
    private RCC_UIController _gasButton;
    [SerializeField]
    private RCC_UIController _brakeButton;
    [SerializeField]
    private Text fuelCollectedText;

    [SerializeField, Header("GarageView")]
    private Camera _garageCamera;
    [SerializeField]
    private LoopRotation _garagePlatform;
    [SerializeField]
    private GameObject _carLockedView;

    [SerializeField, Header("Prefabs")]
    private PreClosePopup preClosePopupPrefab;

    [SerializeField, Header("Other")]
    private Camera _carCamera;
    [SerializeField]
    private List<GameObject> _viewCars;
    [SerializeField]
    private List<Sprite> _carSprites;

    /// <summary>
    /// This is null until Start runs, so a screen switch before then hides nothing.
    /// </summary>
    private CanvasAlpha _currentScreen;
    private PreClosePopup _preClosePopup;


    private int _currentViewCar;


    public void DisableGasInput()
    {
        _gasButton.Disable();
    }

    public void DisableBrakeButton()
    {
        _brakeButton.Disable();
    }

    public void ShowLoadingScreen()
    {
        _uiScreens.loadingScreen.Show();
        _uiScreens.loadingScreen.GetComponent<LoadingAnimation>().Play();
    }

    public void HideLoadingScreen()
    {
        _uiScreens.loadingScreen.Hide();
        _uiScreens.loadingScreen.GetComponent<LoadingAnimation>().Stop();
    }

    /// <summary>
    /// Hiding the garage stops and resets the turntable. Showing it only calls Play, with no reset.
    /// </summary>
    public void SetGarageViewVisible(bool visible)
    {
        _garageCamera.enabled = visible;
        if (!visible)
        {
            _garagePlatform.Stop();
            _garagePlatform.Reset();
        }
        else
        {
            _garagePlatform.Play();
        }
    }

    public void SetGamePlayCameraEnabled(bool enabled)
    {
        _carCamera.enabled = enabled;
    }

    /// <summary>
    /// carIndex indexes _carSprites directly; GameController passes the newly unlocked index minus
    /// one.
    /// </summary>
    public void ShowCarUnlockedPopup(int carIndex)
    {
        _carUnlockedPopup.SetActive(true);
        _unlockedCarImage.sprite = _carSprites[carIndex];
    }

    public void HideCarUnlockedPopup()
    {
        _carUnlockedPopup.SetActive(false);
    }

    public void ShowPreClosePopup(Action OnYesButtonClicked, Action OnNoButtonCLicked, Action OnRateButtonClicked)
    {
        // Works as a toggle: the first call creates and wires the popup, and a call while it
        // exists dismisses it. While the popup exists, handlers passed on later calls are ignored.
        // If the popup has been destroyed, Unity's null check treats it as absent and a new one is
        // created.
        if (!_preClosePopup)
        {
            _preClosePopup = Instantiate(preClosePopupPrefab);
            _preClosePopup.Initialise(OnYesButtonClicked, OnNoButtonCLicked, OnRateButtonClicked);
        }
        else _preClosePopup.Dismiss();
    }


    public void ShowGamePlayScreen()
    {
        ShowScreen(_uiScreens.gamePlayScreen);
    }

    public void ShowGarageScreen()
    {
        ShowScreen(_uiScreens.garageScreen);
        // The garage, pause and refuel screens reset the IAS main banners; the gameplay screen
        // does not.
        IAS_Manager.Instance.ResetMainBanners();
    }

    public void ShowPauseScreen()
    {
        ShowScreen(_uiScreens.pauseScreen);
        IAS_Manager.Instance.ResetMainBanners();
    }

    public void Resume()
    {
        ShowScreen(_uiScreens.gamePlayScreen);
    }

    public void ShowRefuelScreen()
    {
        ShowScreen(_uiScreens.refuelScreen);
        IAS_Manager.Instance.ResetMainBanners();
    }

    public void SetRepairButtonActive(bool active)
    {
        _repairButton.SetActive(active);
    }

    public void ShowMessageBox(string message, bool hideAuto, float waitTime)
    {
        _messageBox.Show(message, hideAuto, waitTime);
    }

    public void SetTanksCountText(string count)
    {
        _tanksCountText.text = count;
    }

    /// <summary>
    /// Each known scheme selects exactly one of the three buttons; any other value changes nothing.
    /// </summary>
    public void UpdateControlType(CarControlType carControlType)
    {
        switch (carControlType)
        {
            case CarControlType.ACCELERATION:
                _accelerometerSelectionButton.SetSelected();
                _wheelSelectionButton.SetNormal();
                _buttonsSelectionButton.SetNormal();
                break;
            case CarControlType.WHEEL:
                _wheelSelectionButton.SetSelected();
                _buttonsSelectionButton.SetNormal();
                _accelerometerSelectionButton.SetNormal();
                break;
            case CarControlType.BUTTONS:
                _buttonsSelectionButton.SetSelected();
                _wheelSelectionButton.SetNormal();
                _accelerometerSelectionButton.SetNormal();
                break;
        }
    }

    /// <summary>
    /// The locked view and the play button follow the lock state. The message is written only when
    /// the car is locked.
    /// </summary>
    public void ShowCar(int carIndex, bool showLocked, string message = "")
    {
        _viewCars[_currentViewCar].SetActive(false);
        _currentViewCar = carIndex;
        _viewCars[_currentViewCar].SetActive(true);
        _carLockedView.SetActive(showLocked);
        if (showLocked)
            _lockedCarText.text = message;
        _playButton.interactable = !showLocked;
    }

    private void ShowScreen(CanvasAlpha screen)
    {
        if (_currentScreen)
            _currentScreen.Hide();
        screen.Show();
        _currentScreen = screen;
    }

    public void ShowFuelCollected()
    {
        // Stopping by name first restarts the two-second display when tanks are collected close
        // together. A string-based StopCoroutine only stops coroutines that were started by name.
        StopCoroutine("showFuelCollected");
        StartCoroutine("showFuelCollected");
    }

    private IEnumerator showFuelCollected()
    {
        fuelCollectedText.enabled = true;
        yield return new WaitForSeconds(2);
        fuelCollectedText.enabled = false;
    }

    private void Start()
    {
        // The garage screen is treated as already visible at launch, so the first ShowScreen call
        // hides it.
        _currentScreen = _uiScreens.garageScreen;
    }
}
