// The start: does Unity's part. It loads the scene, runs frames of 1/30 s and takes one command a
// line from standard input as the player's touches and keys; after each it prints the screen as one line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Every Engine.Step advances this many unscaled seconds, and "wait" turns seconds into frames
    /// with it. For example, "wait 1" gives Math.Round(1 / (1/30)) = 30 steps.
    /// </summary>
    public const float Frame = 1f / 30f;

    public static void Main()
    {
        var scene = Scene.Load();
        // This first frame runs Awake, OnEnable and Start on every active behaviour. The scene is
        // therefore set up before the first command is read.
        Engine.Step(Frame);
        string line;
        // The loop ends at the end of input or once Application.Quit has set QuitRequested. The
        // quit check comes first, so no line is read after a quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            Console.WriteLine(Run(scene, line));
    }

    /// <summary>Carries out one command, runs one frame and returns the status line.</summary>
    public static string Run(Scene scene, string command)
    {
        // RemoveEmptyEntries keeps repeated spaces from making empty words. An empty line gives an
        // empty array, no case matches, and it counts as unknown. An unknown command still costs
        // one frame and prints a status line.
        if (!Execute(scene, command.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            Console.WriteLine("unknown command: " + command);
        Engine.Step(Frame);
        return Status(scene);
    }

    private static bool Execute(Scene scene, string[] w)
    {
        switch (w.FirstOrDefault())
        {
            case "click" when w.Length is 2 or 3:
                return Click(w[1], w.ElementAtOrDefault(2));
            // Enum.TryParse here is case-sensitive, so only exact KeyCode names are accepted.
            case "key" when w.Length == 2 && Enum.TryParse(w[1], out KeyCode key):
                Engine.PressKey(key);
                return true;
            case "press" or "release" when w.Length == 2 && scene.Pedals.TryGetValue(w[1], out var pedal):
                // The flag stays set across frames until a matching "release", which is how a held
                // pedal is modelled.
                pedal.pressing = w[0] == "press";
                return true;
            case "collect" when w.Length == 1:
                Collect(scene);
                return true;
            case "pause-app" or "resume-app" when w.Length == 1:
                Engine.ApplicationPause(w[0] == "pause-app");
                return true;
            case "wait" when w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                // The count is rounded, so "wait 0.01" gives Math.Round(0.3) = 0 frames, and a
                // negative value gives none. Run adds one more step afterwards, so "wait 1"
                // advances 31 frames in all.
                for (int i = (int)Math.Round(seconds / Frame); i > 0 && !Engine.QuitRequested; i--)
                    Engine.Step(Frame);
                return true;
        }
        return false;
    }

    /// <summary>A public method of the active component of that type, as a button's On Click calls it.</summary>
    private static bool Click(string target, string argument)
    {
        var parts = target.Split('.');
        // The match is on the exact class name, not on base types. It takes the first such
        // component found on an active object and does not check whether the component is enabled.
        var component = Engine.Active<Component>().FirstOrDefault(c => c.GetType().Name == parts[0]);
        // The target must be "Type.Method" with exactly one dot. The method is the first public
        // one, inherited ones included, whose name matches and which takes 0 parameters (no
        // argument) or 1 parameter (an argument).
        var method = parts.Length == 2 ? component?.GetType().GetMethods().FirstOrDefault(m => m.Name == parts[1]
            && m.GetParameters().Length == (argument == null ? 0 : 1)) : null;
        if (method == null)
            return false;
        // The argument text is converted to the parameter's type with the invariant culture. Text
        // that cannot convert makes Convert.ChangeType throw instead of returning false.
        method.Invoke(component, argument == null ? null
            : new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
        return true;
    }

    /// <summary>The car in play drives into the first tank still out on the map.</summary>
    private static void Collect(Scene scene)
    {
        // The car in play is the first enabled CarController whose own object is active.
        // activeSelf ignores the state of the object's parents.
        var car = scene.Cars.FirstOrDefault(c => c.enabled && c.gameObject.activeSelf);
        var tank = scene.Tanks.GetComponentsInChildren<Collider>().FirstOrDefault(c => c.CompareTag("RedTank"));
        // The bool tests use UnityEngine.Object's implicit conversion, so they are false for null
        // and for destroyed objects.
        Console.WriteLine("collect: " + (car && tank ? tank.name : "nothing"));
        if (!car || !tank)
            return;
        // The car is placed on the tank and then sent OnTriggerEnter with the tank's collider,
        // which is what physics would report on contact. SendMessage reaches each component on the
        // car object that has that method.
        car.transform.position = tank.transform.position;
        car.gameObject.SendMessage("OnTriggerEnter", tank);
    }

    public static string Status(Scene s)
    {
        string OnOff(bool on) => on ? "on" : "off";
        var inv = CultureInfo.InvariantCulture;
        // screen is the key of the first screen whose alpha is above 0. car is the index of the
        // active view car, or -1 if none is active. control is the name of the button showing the
        // "Selected" sprite, or empty if none does.
        return $"t={Time.time.ToString("0.0", inv)} screen={s.Screens.FirstOrDefault(p => p.Value.GetComponent<CanvasGroup>().alpha > 0).Key}"
            + $" car={s.ViewCars.FindIndex(v => v.activeSelf)} locked={(s.LockedView.activeSelf ? s.LockedText.text : "off")}"
            + $" play={OnOff(s.PlayButton.interactable)} tanks={s.TanksText.text} fuel={s.FuelFill.fillAmount.ToString("0.00", inv)}"
            + $" control={s.Controls.FirstOrDefault(c => c.GetComponent<UnityEngine.UI.Image>().sprite?.name == "Selected")?.name}"
            + $" repair={OnOff(s.RepairButton.activeSelf)} unlocked={(s.UnlockedPopup.activeSelf ? s.UnlockedImage.sprite.name : "off")}"
            + $" preclose={OnOff(Engine.Active<PreClosePopup>().Any())}"
            + $" hint={OnOff(s.Hint.activeSelf)} collected={OnOff(s.CollectedText.enabled)}";
    }
}
