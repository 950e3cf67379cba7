using System.Collections;
using UnityEngine;

public static class MiscUtils
{
    /// <summary>
    /// Shows the object, waits the given seconds, then hides it. Run it as a coroutine.
    /// </summary>
    public static IEnumerator ShowWaitAndHideGameObject(GameObject target, float seconds)
    {
        target.SetActive(true);
        yield return new WaitForSeconds(seconds);
        target.SetActive(false);
    }

    /// <summary>
    /// Casts a ray straight down from the transform. On a hit the transform goes to the hit point
    /// plus offset; with no hit it stays where it is.
    /// </summary>
    public static void MoveToFloor(Transform target, Vector3 offset)
    {
        RaycastHit hit;
        if (Physics.Raycast(target.position, -Vector3.up, out hit))
            target.position = hit.point + offset;
    }
}
