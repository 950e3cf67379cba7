/*
 * Starts a MiscUtils coroutine on the locked-car view with a two-second argument.
 */
using UnityEngine;

public class GarageViewController : MonoBehaviour
{
    [SerializeField]
    private GameObject lockedCarView;

    public void ShowLockedCarView()
    {
        StartCoroutine(MiscUtils.ShowWaitAndHideGameObject(lockedCarView, 2f));
    }

}
