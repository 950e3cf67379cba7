using System;

/// <summary>
/// The full-screen panels that GameViewController switches between.
/// </summary>
[Serializable]
public class UiScreens
{
    public CanvasAlpha loadingScreen;
    public CanvasAlpha gamePlayScreen;
    public CanvasAlpha garageScreen;
    public CanvasAlpha pauseScreen;
    public CanvasAlpha refuelScreen;
}
