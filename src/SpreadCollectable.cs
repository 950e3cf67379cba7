/*
 * Can scatter count copies of a prefab around this object. It then names every child and hides the
 * ones already collected according to PlayerPrefs.
 */
using UnityEngine;

public class SpreadCollectable : MonoBehaviour
{
    [SerializeField]
    GameObject collectablePrefab;
    [SerializeField]
    float range;
    [SerializeField]
    int count;
    [SerializeField]
    bool spread;

    void Spread()
    {
        Vector3 center = transform.position;
        for (int i = 0; i < count; i++)
        {
            // Spawns each copy 100 units above a random point in a square of side 2*range.
            Vector3 pos = center + new Vector3(UnityEngine.Random.Range(-range, range), 100f, UnityEngine.Random.Range(-range, range));
            GameObject g = Instantiate(collectablePrefab);
            g.transform.parent = transform;
            g.transform.position = pos;
            MiscUtils.MoveToFloor(g.transform, Vector3.up * 1f);
        }
    }

    void Start()
    {
        if (spread) Spread();
        Transform[] childs = GetComponentsInChildren<Transform>();
        // Index 0 is this object itself and is skipped. The names are built as i plus this
        // object's name and serve as the keys GameController sets, so they depend on the child
        // order.
        for (int i = 1; i < childs.Length; i++)
        {
            childs[i].name = i + name;
            if (PlayerPrefs.GetInt(childs[i].name) == 1)
                childs[i].gameObject.SetActive(false);
        }
    }
}
