using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of a group where one is selected, shown by the sprite on its Image.
/// </summary>
public class SelectionButton : MonoBehaviour
{
    [SerializeField]
    private Sprite _selectedSprite;
    [SerializeField]
    private Sprite _normalSprite;

    public void SetSelected()
    {
        GetComponent<Image>().sprite = _selectedSprite;
    }

    public void SetNormal()
    {
        GetComponent<Image>().sprite = _normalSprite;
    }
}
