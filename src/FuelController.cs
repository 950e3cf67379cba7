/*
 * Drains a fuel gauge image, but only while the gas control reports pressing. The fill falls
 * linearly from 1 to 0 over _time seconds of held gas, and then the timer stops and the completion
 * action runs once. StartTimer refills the gauge; Pause and Resume keep the progress, while Stop
 * zeroes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FuelController : MonoBehaviour
{
    [SerializeField]
    private Image _fill;
    [SerializeField]
    private float _time;
    [SerializeField]
    private RCC_UIController _gasInput;


    private Action onFillCompleted;

    private float _timer;
    private bool _update;


    public void SetCompletAction(Action onComplete)
    {
        onFillCompleted = onComplete;
    }

    public void StartTimer()
    {
        _update = true;
        _timer = 0f;
        _fill.fillAmount = 1f;
    }

    public void Stop()
    {
        _update = false;
        _timer = 0f;
    }

    public void Pause()
    {
        _update = false;
    }

    public void Resume()
    {
        _update = true;
    }

    private void Update()
    {
        if (!_update)
            return;

        if (!_gasInput.pressing)
            return;

        _timer += Time.deltaTime;

        // Example: with _time at 30, 15 seconds of held gas leave a fill of 0.5.
        _fill.fillAmount = 1f - (_timer / _time);

        if (_fill.fillAmount <= 0)
        {
            Stop();
            if (onFillCompleted != null)
                onFillCompleted();
        }
    }
}
