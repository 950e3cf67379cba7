// The game's scene, built the way Unity's loader builds one: objects and components first, then
// their serialized fields set by reflection. The art is blank: sprites and clips carry a name only.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the objects that Program reads to carry out commands and build the status line. Everything
/// is filled in by Load.
/// </summary>
public class Scene
{
    public GameController Game;
    public GameViewController View;
    public AdmobManager Ads;
    public SpreadCollectable Tanks;
    public List<CarController> Cars = new List<CarController>();
    public List<Transform> Spawns;
    /// <summary>
    /// The keys are the screen object names Loading, GamePlay, Garage, Pause and Refuel.
    /// </summary>
    public Dictionary<string, CanvasAlpha> Screens = new Dictionary<string, CanvasAlpha>();
    public Dictionary<string, RCC_UIController> Pedals = new Dictionary<string, RCC_UIController>();
    public List<GameObject> ViewCars, Controls;
    public GameObject RepairButton, UnlockedPopup, LockedView, Hint, MessageBox;
    public Text TanksText, LockedText, CollectedText;
    public Image FuelFill, UnlockedImage;
    public Button PlayButton;

    /// <summary>
    /// Nothing here runs a script message. Awake and Start wait for the first Engine.Step, so every
    /// field that Set writes by reflection is in place before any behaviour starts.
    /// </summary>
    public static Scene Load()
    {
        var s = new Scene();
        // This is set before the first frame, so scripts read this value from their first frame
        // on.
        Application.bundleIdentifier = "com.example.fuelcars";

        var ground = Make("Ground", position: new Vector3(0, -0.5f, 0));
        ground.tag = "Ground";
        // The box spans y from -1 to 0, so its top face is the floor at y = 0. A downward ray from
        // Spawn 0 at (0,5,0) gets t = 5 at y = 0 and t = 6 at y = -1, so it hits (0,0,0).
        ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);

        var carCamera = Make("Car Camera");
        carCamera.AddComponent<Camera>();
        var rccCamera = carCamera.AddComponent<RCC_Camera>();
        // Each car gets a Rigidbody, a 2x1x4 box, an RCC controller and a CarController. Its own
        // transform serves as both the car and the ray origin, and all cars share the single car
        // camera.
        for (int i = 0; i < Constants.CARS_COUNT; i++)
        {
            var car = Make("Car " + i);
            car.AddComponent<Rigidbody>();
            car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
            car.AddComponent<RCC_CarControllerV3>();
            s.Cars.Add(Set(car.AddComponent<CarController>(), "_carTransform", car.transform, "_rayCastTransform", car.transform,
                "_carCameraTransform", carCamera.transform, "_timeToWaitForRepair", 3f));
        }
        // Spawn 0 sits 5 units above the floor. Spawn 1 is at (20, 0.5, 20).
        s.Spawns = new List<Transform> { Make("Spawn 0", position: new Vector3(0, 5, 0)).transform, Make("Spawn 1", position: new Vector3(20, 0.5f, 20)).transform };

        var garageCamera = Make("Garage Camera").AddComponent<Camera>();
        var platform = Set(Make("Platform").AddComponent<LoopRotation>(), "_speed", 30f);
        // The view cars are parented to the turning platform and start inactive. View car i stands
        // for car i, which is why Status reports the index of the active one.
        s.ViewCars = Enumerable.Range(0, Constants.CARS_COUNT).Select(i => Make("View Car " + i, platform.transform, false)).ToList();

        // The UI stands apart from the map, so that no ray of the game meets it.
        var canvas = Make("Canvas", position: new Vector3(0, -100, 0)).transform;
        foreach (var name in new[] { "Loading", "GamePlay", "Garage", "Pause", "Refuel" })
        {
            var screen = Make(name, canvas);
            var group = screen.AddComponent<CanvasGroup>();
            // Only Garage starts visible and taking touches, with alpha and blocksRaycasts paired
            // as CanvasAlpha pairs them. Status therefore reports screen=Garage until the game
            // switches screens.
            group.alpha = name == "Garage" ? 1f : 0f;
            group.blocksRaycasts = name == "Garage";
            s.Screens[name] = screen.AddComponent<CanvasAlpha>();
        }
        // The spinner is a child of the Loading screen and turns at 180 degrees a second.
        // LoadingAnimation on that screen drives it.
        var spinner = Set(Make("Spinner", s.Screens["Loading"].transform).AddComponent<LoopRotation>(), "_speed", 180f);
        Set(s.Screens["Loading"].gameObject.AddComponent<LoadingAnimation>(), "_spinner", spinner);

        s.RepairButton = Make("Repair", canvas, false);
        // These two sprites are shared by all three control buttons. Status finds the selected
        // control by the name "Selected".
        Sprite selected = new Sprite { name = "Selected" }, normal = new Sprite { name = "Normal" };
        s.Controls = new[] { "Wheel", "Buttons", "Accelerometer" }.Select(name => Make(name, canvas)).ToList();
        // The Image is added before SelectionButton because SetSelected and SetNormal look it up
        // with GetComponent.
        var selectionButtons = s.Controls.Select(button =>
        {
            button.AddComponent<Image>();
            return Set(button.AddComponent<SelectionButton>(), "_selectedSprite", selected, "_normalSprite", normal);
        }).ToList();
        s.MessageBox = Make("Message Box", canvas, false);
        // The message text is a Text component on the message box object itself, which starts
        // inactive until Show activates it.
        var messageBox = Set(s.MessageBox.AddComponent<MessageBoxView>(), "_messageText", s.MessageBox.AddComponent<Text>());
        s.TanksText = Make("Tanks Count", canvas).AddComponent<Text>();
        s.PlayButton = Make("Play", canvas).AddComponent<Button>();
        s.UnlockedPopup = Make("Car Unlocked", canvas, false);
        s.UnlockedImage = Make("Car Image", s.UnlockedPopup.transform).AddComponent<Image>();
        s.LockedView = Make("Locked View", canvas, false);
        s.LockedText = Make("Locked Text", s.LockedView.transform).AddComponent<Text>();
        foreach (var name in new[] { "Gas", "Brake" })
            s.Pedals[name] = Make(name, canvas).AddComponent<RCC_UIController>();
        s.CollectedText = Make("Fuel Collected", canvas).AddComponent<Text>();
        // The text starts disabled, so Status reports collected=off.
        s.CollectedText.enabled = false;
        s.Hint = Make("Locked Hint", canvas, false);
        Set(Make("Garage View", canvas).AddComponent<GarageViewController>(), "lockedCarView", s.Hint);
        var banner = Make("IAS Banner", s.Screens["Garage"].transform);
        banner.AddComponent<RawImage>();
        banner.AddComponent<IASBanner>().Id = 0;
        s.FuelFill = Make("Fuel", s.Screens["GamePlay"].transform).AddComponent<Image>();
        // The gauge fills over 3 seconds. Its fill image and continue button are children of the
        // Refuel screen.
        var refuelView = Set(s.Screens["Refuel"].gameObject.AddComponent<RefuelView>(), "_time", 3f,
            "_fill", Make("Refuel Fill", s.Screens["Refuel"].transform).AddComponent<Image>(),
            "_continueButton", Make("Continue", s.Screens["Refuel"].transform).AddComponent<Button>());
        // The popup starts inactive and has no parent. Engine.Step therefore never sends it Awake,
        // Start or Update, and Active<PreClosePopup>() skips it, so Status shows preclose=off
        // until an active copy exists.
        var preClosePopup = Make("PreClosePopup", active: false).AddComponent<PreClosePopup>();

        var game = Make("Game");
        var controlManager = game.AddComponent<CarControlManager>();
        s.Ads = Set(game.AddComponent<AdmobManager>(), "_bannerID", "banner-0", "_interstitialID", "interstitial-0");
        // The fuel time is 60 seconds. The Gas pedal's pressing flag is the throttle input that
        // the fuel controller reads.
        var fuel = Set(game.AddComponent<FuelController>(), "_fill", s.FuelFill, "_time", 60f, "_gasInput", s.Pedals["Gas"]);
        var audio = game.AddComponent<AudioSource>();
        var sounds = Set(game.AddComponent<SoundsController>(), "_soundsPlayer", audio, "_fuelCollectSound", new AudioClip { name = "FuelCollect" });
        // Enumerable.Range(1, 5) yields 1 to 5, so the car sprites are "Car 1" to "Car 5". The
        // unlocked= field of Status shows one of these names.
        s.View = Set(game.AddComponent<GameViewController>(),
            "_uiScreens", new UiScreens
            {
                loadingScreen = s.Screens["Loading"], gamePlayScreen = s.Screens["GamePlay"], garageScreen = s.Screens["Garage"],
                pauseScreen = s.Screens["Pause"], refuelScreen = s.Screens["Refuel"]
            },
            "_repairButton", s.RepairButton, "_wheelSelectionButton", selectionButtons[0], "_buttonsSelectionButton", selectionButtons[1],
            "_accelerometerSelectionButton", selectionButtons[2], "_messageBox", messageBox, "_tanksCountText", s.TanksText,
            "_playButton", s.PlayButton, "_carUnlockedPopup", s.UnlockedPopup, "_unlockedCarImage", s.UnlockedImage,
            "_lockedCarText", s.LockedText, "_gasButton", s.Pedals["Gas"], "_brakeButton", s.Pedals["Brake"],
            "fuelCollectedText", s.CollectedText, "_garageCamera", garageCamera, "_garagePlatform", platform,
            "_carLockedView", s.LockedView, "preClosePopupPrefab", preClosePopup, "_carCamera", carCamera.GetComponent<Camera>(),
            "_viewCars", s.ViewCars, "_carSprites", Enumerable.Range(1, 5).Select(i => new Sprite { name = "Car " + i }).ToList());
        // GameController is added last because it refers to almost everything above. Cars[0] is
        // the starting car, so Constants.CARS_COUNT must be at least 1 or this index throws.
        s.Game = Set(game.AddComponent<GameController>(), "_gameViewController", s.View, "_cars", s.Cars, "_carCamera", rccCamera,
            "_carPositions", s.Spawns, "_carControlManager", controlManager, "_currentCarController", s.Cars[0], "_admobManager", s.Ads,
            "_fuelController", fuel, "_soundsController", sounds, "_refuelView", refuelView);

        // The tank prefab is an inactive trigger box tagged RedTank. Being inactive, it is skipped
        // by raycasts and by Engine's message loop.
        var tank = Make("RedTank", active: false);
        tank.tag = "RedTank";
        tank.AddComponent<BoxCollider>().isTrigger = true;
        // With count 10, range 40 and spread set, SpreadCollectable gets the tank prefab to place.
        // Collect searches the Tanks object's children for RedTank colliders.
        s.Tanks = Set(Make("Tanks").AddComponent<SpreadCollectable>(), "collectablePrefab", tank, "range", 40f, "count", 10, "spread", true);
        return s;
    }

    private static GameObject Make(string name, Transform parent = null, bool active = true, Vector3 position = default)
    {
        var g = new GameObject(name);
        // The parent is set before the position. The offset is then added to the parent's world
        // position: Spinner under Loading under Canvas lands at (0,-100,0).
        g.transform.parent = parent;
        g.transform.position = (parent ? parent.position : Vector3.zero) + position;
        g.SetActive(active);
        return g;
    }

    /// <summary>Sets serialized fields by name, as Unity's loader does: pairs of name and value.</summary>
    private static T Set<T>(T target, params object[] fields)
    {
        // Fields are looked up on the static type T, so a private field declared on a base class
        // is not found. An unknown name makes GetField return null and SetValue throw, and an odd
        // count of arguments throws at fields[i + 1].
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        return target;
    }
}
