using System;
using UnityEngine;

/// <summary>
/// The popup shown on the back key. Its buttons call the actions given to Initialise; No and Rate
/// then close it, and a closed popup is gone, so the next back key makes a new one.
/// </summary>
public class PreClosePopup : MonoBehaviour
{
    private Action _onYes;
    private Action _onNo;
    private Action _onRate;

    public void Initialise(Action onYes, Action onNo, Action onRate)
    {
        _onYes = onYes;
        _onNo = onNo;
        _onRate = onRate;
    }

    public void OnYesButtonClick()
    {
        _onYes();
    }

    public void OnNoButtonClick()
    {
        _onNo();
        Dismiss();
    }

    public void OnRateButtonClick()
    {
        _onRate();
        Dismiss();
    }

    public void Dismiss()
    {
        Destroy(gameObject);
    }
}
