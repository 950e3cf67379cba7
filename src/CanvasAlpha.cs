using UnityEngine;

/// <summary>
/// Shows or hides a screen through its CanvasGroup. A hidden screen also stops taking touches.
/// </summary>
public class CanvasAlpha : MonoBehaviour
{
    public void Show()
    {
        SetVisible(true);
    }

    public void Hide()
    {
        SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        group.alpha = visible ? 1f : 0f;
        group.blocksRaycasts = visible;
    }
}
