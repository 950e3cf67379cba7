using UnityEngine;

/// <summary>
/// Spins the loading screen's indicator while the screen is shown.
/// </summary>
public class LoadingAnimation : MonoBehaviour
{
    [SerializeField]
    private LoopRotation _spinner;

    public void Play()
    {
        _spinner.Play();
    }

    public void Stop()
    {
        _spinner.Stop();
    }
}
