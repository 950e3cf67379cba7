using UnityEngine;
using UnityEngine.UI;

public class MessageBoxView : MonoBehaviour
{
    [SerializeField]
    private Text _messageText;

    /// <summary>
    /// Shows the message. With hideAuto the box hides itself after waitTime seconds.
    /// </summary>
    public void Show(string message, bool hideAuto, float waitTime)
    {
        _messageText.text = message;
        gameObject.SetActive(true);
        if (hideAuto)
            StartCoroutine(MiscUtils.ShowWaitAndHideGameObject(gameObject, waitTime));
    }
}
