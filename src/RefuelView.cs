using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The refuel screen's gauge. It fills from empty over _time seconds; the continue button turns on
/// once it is full.
/// </summary>
public class RefuelView : MonoBehaviour
{
    [SerializeField]
    private Image _fill;
    [SerializeField]
    private float _time = 3f;
    [SerializeField]
    private Button _continueButton;

    public void StartRefuel()
    {
        StartCoroutine(refuel());
    }

    private IEnumerator refuel()
    {
        _continueButton.interactable = false;
        float timer = 0f;
        while (timer < _time)
        {
            _fill.fillAmount = timer / _time;
            yield return null;
            timer += Time.deltaTime;
        }
        _fill.fillAmount = 1f;
        _continueButton.interactable = true;
    }
}
