using UnityEngine;

/// <summary>
/// Turns its transform round the y axis while playing. Reset puts back the rotation it had at Awake.
/// </summary>
public class LoopRotation : MonoBehaviour
{
    /// <summary>Degrees a second.</summary>
    [SerializeField]
    private float _speed = 30f;

    private Quaternion _startRotation;
    private bool _playing;

    public void Play()
    {
        _playing = true;
    }

    public void Stop()
    {
        _playing = false;
    }

    public void Reset()
    {
        transform.rotation = _startRotation;
    }

    private void Awake()
    {
        _startRotation = transform.rotation;
    }

    private void Update()
    {
        if (_playing)
            transform.rotation = Quaternion.Euler(0f, _speed * Time.deltaTime, 0f) * transform.rotation;
    }
}
