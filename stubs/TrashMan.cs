// Stand-in for the TrashMan object-pool package: one pool per prefab.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TrashMan
{
    // Despawned instances waiting for reuse, per prefab.
    private static readonly Dictionary<GameObject, List<GameObject>> free = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);
    private static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

    public static GameObject spawn(GameObject go)
    {
        return spawn(go, Vector3.zero, Quaternion.identity);
    }

    // Reuses a despawned instance of the prefab (one destroyed meanwhile is dropped) or instantiates a new one.
    public static GameObject spawn(GameObject go, Vector3 position, Quaternion rotation)
    {
        GameObject instance = null;
        if (free.TryGetValue(go, out List<GameObject> list))
        {
            while (instance == null && list.Count > 0)
            {
                instance = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
        }
        if (instance == null)
        {
            instance = Object.Instantiate(go);
            prefabOf[instance] = go;
        }
        instance.transform.position = position;
        instance.transform.rotation = rotation;
        instance.SetActive(true);
        return instance;
    }

    // Deactivates the instance and returns it to its prefab's pool; an instance the pool did not make is only deactivated.
    public static void despawn(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        go.SetActive(false);
        if (prefabOf.TryGetValue(go, out GameObject prefab))
        {
            if (!free.TryGetValue(prefab, out List<GameObject> list))
            {
                list = new List<GameObject>();
                free[prefab] = list;
            }
            if (!list.Contains(go))
            {
                list.Add(go);
            }
        }
    }

    // Despawns on the frame loop after the given (scaled) time.
    public static void despawnAfterDelay(GameObject go, float delayInSeconds)
    {
        DOVirtual.DelayedCall(delayInSeconds, () => despawn(go), false);
    }

    internal static void ResetPools()
    {
        free.Clear();
        prefabOf.Clear();
    }
}
