using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the example does (no saved data unless given, the scene loaded, one
/// frame run) and types its commands through Program.Run; the stand-ins' lines are read from the output.
/// </summary>
public class GameTests
{
    private readonly StringWriter _output = new StringWriter();
    private Scene _scene;

    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one. Clearing
    /// PlayerPrefs first means a test sees only the values it passes to Start.
    /// </summary>
    public GameTests()
    {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        Console.SetOut(_output);
    }

    /// <summary>
    /// Saved values are written before Scene.Load so that loading reads them. The single
    /// Engine.Step runs the first frame, and the returned status line is what a test can assert on
    /// at once.
    /// </summary>
    private string Start(params (string key, int value)[] saved)
    {
        foreach (var (key, value) in saved)
            PlayerPrefs.SetInt(key, value);
        _scene = Scene.Load();
        Engine.Step(Program.Frame);
        return Program.Status(_scene);
    }

    /// <summary>
    /// Only the last command's status is returned, and the earlier ones run just for their effect.
    /// For example, Run("press Gas", "wait 1") yields the status after the wait.
    /// </summary>
    private string Run(params string[] commands) => commands.Aggregate("", (_, c) => Program.Run(_scene, c));

    private string Play() => Run("click GameController.OnPlayButtonClick", "wait 1");

    /// <summary>
    /// Splitting on the line gives one more piece than there are occurrences. For example, "x a x"
    /// split on "x" gives three pieces, so 2.
    /// </summary>
    private int Count(string line) => _output.ToString().Split(line).Length - 1;

    /// <summary>
    /// First throws when no object has that name, so a missing object fails the test right there.
    /// </summary>
    private Vector3 Position(string name) => Engine.objects.First(g => g.name == name).transform.position;

    /// <summary>
    /// Looked up anew on each use, so it always reads car 0's current body.
    /// </summary>
    private Rigidbody Body => _scene.Cars[0].GetComponent<Rigidbody>();

    [Fact]
    public void StartShowsSavedCarSteeringAndTanksThenTheBanner()
    {
        var line = Start((Constants.CAR_INDEX_SAVE_NAME, 1), (Constants.UNLOCKED_CAR_SAVE_NAME, 1),
            (Constants.CAR_CONTROL_TYPE_SAVE_NAME, 1), (Constants.COLLECTED_TANKS_COUNT_SAVE_NAME, 7));
        Assert.Contains("car=1 locked=off play=on tanks=7 fuel=1.00 control=Buttons", line);
        Assert.True(_scene.Ads.IsInterstitialReady);
        Assert.Equal(0, Count("ad: banner shown"));
        // The start frame shows no banner; it is expected one second later.
        Run("wait 1");
        Assert.Equal(1, Count("ad: banner shown"));
    }

    [Fact]
    public void ScrollCarsWrapsShowsTheLockTextAndSavesOnlyOpenCars()
    {
        Start((Constants.UNLOCKED_CAR_SAVE_NAME, 1));
        // With car 1 the highest unlocked, going back from car 0 wraps to the last car, 5. Going
        // forward from 1 reaches car 2, which is locked, so the saved index stays at the last open
        // car, 1.
        Assert.Contains("car=5 locked=Collect 85 Fuel To Unlock! play=off", Run("click GameController.ScrollCars -1"));
        Assert.Contains("car=0 locked=off play=on", Run("click GameController.ScrollCars 1"));
        Assert.Contains("car=1 locked=off play=on", Run("click GameController.ScrollCars 1"));
        Assert.Contains("car=2 locked=Collect 20 Fuel To Unlock! play=off", Run("click GameController.ScrollCars 1"));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.CAR_INDEX_SAVE_NAME));
    }

    [Fact]
    public void SwitchCarControlSetsTheFlagsAndTheButtonAndIsSaved()
    {
        Start();
        // Choice 2 means the accelerometer and choice 1 the buttons, and the saved value follows
        // the choice.
        Assert.Contains("control=Accelerometer", Run("click GameController.SwitchCarControl 2"));
        Assert.True(RCC_Settings.Instance.useAccelerometerForSteering);
        Assert.False(RCC_Settings.Instance.useSteeringWheelForSteering);
        Assert.Equal(2, PlayerPrefs.GetInt(Constants.CAR_CONTROL_TYPE_SAVE_NAME));
        Assert.Contains("control=Buttons", Run("click GameController.SwitchCarControl 1"));
        Assert.False(RCC_Settings.Instance.useAccelerometerForSteering || RCC_Settings.Instance.useSteeringWheelForSteering);
    }

    [Fact]
    public void PlayShowsTheInterstitialThenTheGamePlayScreenAfterOneSecond()
    {
        Start();
        // Right after the click the screen is still the garage. The switch to gameplay comes after
        // a full second, which the waits of 0.9 and 0.1 bracket.
        Assert.Contains("screen=Garage", Run("click GameController.OnPlayButtonClick"));
        Assert.Equal(1, Count("ad: interstitial"));
        Assert.Equal(1, Count("ad: banner hidden"));
        Assert.Contains("screen=Garage", Run("wait 0.9"));
        Assert.Contains("screen=GamePlay", Run("wait 0.1"));
        Assert.InRange(Body.transform.position.y, 0.5f, 1f);
        Assert.True(_scene.Cars[0].Controller.enabled);
    }

    [Fact]
    public void FuelDrainsOnlyWithGasAndAnEmptyGaugeStartsTheRefuelOnce()
    {
        Start();
        Play();
        // Without the gas pedal, two seconds leave the gauge full.
        Assert.Contains("fuel=1.00", Run("wait 2"));
        Run("press Gas", "wait 30");
        // Half a gauge in 30 s of gas is about 1/60 per second, so another 30 s empties it.
        Assert.InRange(_scene.FuelFill.fillAmount, 0.45f, 0.55f);
        Assert.Contains("screen=Refuel", Run("wait 30"));
        var continueButton = _scene.Screens["Refuel"].GetComponentsInChildren<Button>().Single();
        // The continue button stays off for about three seconds after the refuel screen appears.
        Assert.False(continueButton.interactable);
        Run("wait 3");
        Assert.True(continueButton.interactable);
        Assert.True(Body.isKinematic);
        // One banner line comes from the garage at start and one from the refuel screen.
        Assert.Equal(2, Count("ad: banner shown"));
    }

    [Fact]
    public void RefuelContinueWaitsForTheAdThenReleasesTheCarWithAFullGauge()
    {
        Start();
        Play();
        Run("press Gas", "wait 61", "release Gas", "wait 3");
        // Continue passes through a Loading screen for about 2 s, still Loading at 1.8 and back in
        // play at 2.0, and returns with a full gauge and the tank count unchanged.
        Assert.Contains("screen=Loading", Run("click GameController.OnRefuelContinue"));
        Assert.Contains("screen=Loading", Run("wait 1.8"));
        Assert.Contains("screen=GamePlay car=0 locked=off play=on tanks=0 fuel=1.00", Run("wait 0.2"));
        Assert.False(Body.isKinematic);
        Assert.Equal(1, Count("ad: interstitial"));
    }

    [Fact]
    public void ACollectedTankIsHiddenSavedCountedAndTheFifthUnlocksCarOne()
    {
        Start();
        Play();
        // The trailing space keeps "tanks=1" from also matching "tanks=10" and the like.
        Assert.Contains("tanks=1 ", Run("collect"));
        Assert.False(Engine.objects.First(g => g.name == "1Tanks").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("1Tanks"));
        Assert.Equal(1, Count("sound: FuelCollect"));
        // The collected popup lasts about 2 s: on at 1.8, off at 2.0. Four more tanks then make 5,
        // the count that unlocks car 1, and that popup stops time.
        Assert.Contains("collected=on", Run("wait 1.8"));
        Assert.Contains("unlocked=off preclose=off hint=off collected=off", Run("wait 0.2"));
        Assert.Contains("tanks=5 ", Run("collect", "collect", "collect", "collect"));
        Assert.Contains("unlocked=Car 1", Run("wait 1"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void TheLastThresholdUnlocksCarFiveAndNoTankCountUnlocksMore()
    {
        Start((Constants.COLLECTED_TANKS_COUNT_SAVE_NAME, 84), (Constants.UNLOCKED_CAR_SAVE_NAME, 4));
        Play();
        // 84 saved plus one makes 85, the amount the garage asks for car 5. The 86th tank then
        // unlocks nothing, and the saved unlocked index stays 5.
        Assert.Contains("unlocked=Car 5", Run("collect"));
        Run("click GameController.OnCarUnlockPopupDismiss");
        Assert.Contains("tanks=86 fuel=1.00 control=Wheel repair=off unlocked=off", Run("collect"));
        Assert.Equal(5, PlayerPrefs.GetInt(Constants.UNLOCKED_CAR_SAVE_NAME));
    }

    [Fact]
    public void TheUnlockPopupStopsTimeUntilDismissedAndTheGarageSavesTheNewCar()
    {
        Start((Constants.COLLECTED_TANKS_COUNT_SAVE_NAME, 4));
        Play();
        var stopped = Run("collect");
        // While the unlock popup is up, a one-second wait should leave the first word of the
        // status as it was.
        Assert.Equal(stopped.Split(' ')[0], Run("wait 1").Split(' ')[0]);
        Assert.Contains("unlocked=off", Run("click GameController.OnCarUnlockPopupDismiss"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("screen=Garage car=1 locked=off play=on", Run("click GameController.GarageFromCarUnlocked"));
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.CAR_INDEX_SAVE_NAME));
    }

    [Fact]
    public void AStillCarAsksForRepairAndTheRepairLandsItOnTheGround()
    {
        Start();
        Play();
        // The repair prompt is expected after between 1.5 and 2.5 s of standing still. The repair
        // then puts the car at height 2, to three decimals.
        Assert.Contains("repair=off", Run("wait 1.5"));
        Assert.Contains("repair=on", Run("wait 1"));
        Assert.Contains("repair=off", Run("click GameController.RepairCar"));
        Assert.Equal(2f, Body.transform.position.y, 3);
    }

    [Fact]
    public void TheStallTimerRestartsOnMotionAndWhileKinematic()
    {
        Start();
        Play();
        // A burst of speed at 1.5 s restarts the count, so 2.5 more still seconds stay under the
        // limit. Three kinematic seconds also keep the prompt off, and only 3 s free and still
        // turn it on.
        Run("wait 1.5");
        Body.velocity = new Vector3(0, 0, 5);
        Run("wait 0.1");
        Body.velocity = Vector3.zero;
        Assert.Contains("repair=off", Run("wait 2.5"));
        _scene.Cars[0].SetIsKinematic(true);
        Assert.Contains("repair=off", Run("wait 3"));
        _scene.Cars[0].SetIsKinematic(false);
        Assert.Contains("repair=on", Run("wait 3"));
    }

    [Fact]
    public void SetCarPositionKeepsALowSpawnDropsAHighOneAndTheCameraFollows()
    {
        Start();
        var car = _scene.Cars[0];
        // This runs without Play, so the car is made active by hand. Spawn 0 gives height 1 and
        // spawn 1 gives (20, 0.5, 20) after 0.1 s, with the camera 2.5 above and 5 behind at (20,
        // 3, 15).
        car.SetActive(true);
        car.SetCarPosition(_scene.Spawns[0]);
        Run("wait 0.1");
        Assert.Equal(1f, car.transform.position.y, 3);
        car.SetCarPosition(_scene.Spawns[1]);
        Run("wait 0.1");
        Assert.True(car.transform.position == new Vector3(20, 0.5f, 20));
        Assert.True(Position("Car Camera") == new Vector3(20, 3f, 15));
    }

    [Fact]
    public void PauseFreezesTheCarAndTheGaugeAndResumeGoesOn()
    {
        Start();
        Play();
        // While paused, a second of gas leaves the gauge at 1.00. Once resumed, one second at
        // about 1/60 per second reads 0.98.
        Assert.Contains("screen=Pause", Run("click GameController.Pause"));
        Assert.True(Body.isKinematic);
        Assert.Equal(2, Count("ad: banner shown"));
        Assert.Contains("fuel=1.00", Run("press Gas", "wait 1"));
        Assert.Contains("screen=GamePlay", Run("click GameController.Resume"));
        Assert.False(Body.isKinematic);
        Assert.Contains("fuel=0.98", Run("wait 1"));
    }

    [Fact]
    public void EveryFifthReplayShowsAnInterstitial()
    {
        Start();
        Play();
        // Play already accounts for the one interstitial counted after four replays, so the fifth
        // Replay is the first to add another.
        Run("resume-app", "click GameController.Replay", "click GameController.Replay", "click GameController.Replay", "click GameController.Replay");
        Assert.Equal(1, Count("ad: interstitial"));
        Run("click GameController.Replay");
        Assert.Equal(2, Count("ad: interstitial"));
    }

    [Fact]
    public void MenuFromGameShowsTheGarageAndLetsGoOfTheCar()
    {
        Start();
        Play();
        // Gas is held when going to the menu, so the test also checks that the pedal is let go.
        Assert.Contains("screen=Garage", Run("press Gas", "click GameController.MenuFromGame"));
        Assert.False(_scene.Pedals["Gas"].pressing);
        Assert.False(_scene.Cars[0].enabled);
    }

    [Fact]
    public void TheBackKeyPopupMutesQuitsRatesAndClosesOnASecondPress()
    {
        Start();
        // The popup mutes all audio while it is up. A second Escape closes it, Rate opens the
        // store page, and Yes asks the engine to quit and leaves the preferences file in the
        // working directory.
        Assert.Contains("preclose=on", Run("key Escape"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Contains("preclose=off", Run("click PreClosePopup.OnNoButtonClick"));
        Assert.Equal(1f, AudioListener.volume);
        Assert.Contains("preclose=off", Run("key Escape", "key Escape"));
        Assert.Contains("preclose=off", Run("key Escape", "click PreClosePopup.OnRateButtonClick"));
        Assert.Equal(1, Count("url: https://play.google.com/store/apps/details?id=com.example.fuelcars"));
        Run("key Escape", "click PreClosePopup.OnYesButtonClick");
        Assert.True(Engine.QuitRequested);
        Assert.True(File.Exists("playerprefs.txt"));
    }

    [Fact]
    public void MoreGamesOpensTheDeveloperPage()
    {
        Start();
        Run("click GameController.OnMoreGamesButtonClick");
        Assert.Equal(1, Count("url: " + Constants.MORE_GAMES_URL));
    }

    [Fact]
    public void TheLockedCarHintShowsForTwoSeconds()
    {
        Start();
        // The hint lasts about 2 s: on at 1.8, off at 2.0.
        Assert.Contains("hint=on", Run("click GarageViewController.ShowLockedCarView", "wait 1.8"));
        Assert.Contains("hint=off", Run("wait 0.2"));
    }

    [Fact]
    public void TheCrossPromotionBannerShowsItsTextureAndOpensItsUrl()
    {
        Start();
        var banner = Engine.objects.First(g => g.name == "IAS Banner").GetComponent<RawImage>();
        Assert.True(banner.enabled && banner.texture);
        // A click is logged to analytics once and opens the address of main ad 0.
        Run("click IASBanner.MouseDown");
        Assert.Equal(1, Count("analytics: IAS Click"));
        Assert.Equal(1, Count("url: " + IAS_Manager.Instance.GetAdURL(0, false)));
    }

    [Fact]
    public void ProgressSavedOnAppPauseIsThereAtTheNextStart()
    {
        Start((Constants.COLLECTED_TANKS_COUNT_SAVE_NAME, 4));
        Play();
        // Engine.Clear drops the scene but not PlayerPrefs, so the second Start loads what the
        // first run saved.
        Run("collect", "click GameController.GarageFromCarUnlocked", "click GameController.SwitchCarControl 2", "pause-app");
        Engine.Clear();
        Assert.Contains("car=1 locked=off play=on tanks=5 fuel=1.00 control=Accelerometer", Start());
        Assert.Contains("locked=Collect 20 Fuel To Unlock!", Run("click GameController.ScrollCars 1"));
        // Tank 1 stays hidden after the restart, so the next collect picks 2Tanks.
        Assert.False(Engine.objects.First(g => g.name == "1Tanks").activeSelf);
        Run("click GameController.ScrollCars -1", "click GameController.OnPlayButtonClick", "wait 1", "collect");
        Assert.Equal(1, Count("collect: 2Tanks"));
    }

    [Fact]
    public void TheTanksAreSpreadOnTheGroundAtStart()
    {
        Start();
        var tanks = _scene.Tanks.GetComponentsInChildren<Collider>();
        // There are ten tanks, named 1Tanks to 10Tanks in that order, each at height 1 and within
        // 40 of the origin on x and z.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => i + "Tanks"), tanks.Select(t => t.name));
        Assert.All(tanks, t => Assert.True(t.transform.position.y == 1f && Math.Abs(t.transform.position.x) <= 40 && Math.Abs(t.transform.position.z) <= 40));
    }

    [Fact]
    public void TheMessageBoxHidesItselfOnlyWhenAskedTo()
    {
        Start();
        // With auto-hide after 1 s, the box is still up at 0.9 s and gone at 1.0. Passing false
        // keeps it up even after 2 s.
        _scene.View.ShowMessageBox("Saved", true, 1f);
        Assert.Equal("Saved", _scene.MessageBox.GetComponent<Text>().text);
        Run("wait 0.9");
        Assert.True(_scene.MessageBox.activeSelf);
        Run("wait 0.1");
        Assert.False(_scene.MessageBox.activeSelf);
        _scene.View.ShowMessageBox("Stay", false, 1f);
        Run("wait 2");
        Assert.True(_scene.MessageBox.activeSelf);
    }

    [Fact]
    public void SpaceHidesAndShowsTheCurrentCar()
    {
        Start();
        Play();
        // Each Space press toggles the current car between hidden and shown.
        Run("key Space");
        Assert.False(_scene.Cars[0].gameObject.activeSelf);
        Run("key Space");
        Assert.True(_scene.Cars[0].gameObject.activeSelf);
    }

    [Fact]
    public void PlayerDataFallsBackToTheFirstCarAndSteeringWithNoSavedData()
    {
        // Called without Start, and the constructor has cleared PlayerPrefs, so this is the case
        // with no saved data.
        PlayerData.LoadSavedData();
        Assert.Equal((CarControlType.WHEEL, 0, 0, 0), (PlayerData.ControlType, PlayerData.CarIndex, PlayerData.UnlockedCarIndex, PlayerData.CollectedTanks));
    }
}
