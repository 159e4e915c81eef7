// A small replacement for the outside pooling helper that the scripts call, written from its callers.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
    static Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();

    public static void CreatePool(this GameObject prefab, int size)
    {
        pools[prefab] = new List<GameObject>();
        for (int i = 0; i < size; i++)
            pools[prefab].Add(Copy(prefab));
    }

    static GameObject Copy(GameObject prefab)
    {
        GameObject copy = Object.Instantiate(prefab);
        copy.SetActive(false);
        prefabs[copy] = prefab;
        return copy;
    }

    public static GameObject Spawn(this GameObject prefab, Vector2 position)
    {
        List<GameObject> pool = pools[prefab];
        GameObject obj = pool.Count > 0 ? pool[0] : Copy(prefab);
        pool.Remove(obj);
        obj.transform.position = position;
        obj.SetActive(true);
        return obj;
    }

    public static GameObject Spawn(this GameObject prefab, Transform place) { return prefab.Spawn(place.position); }

    public static void Recycle(this GameObject obj)
    {
        obj.SetActive(false);
        pools[prefabs[obj]].Add(obj);
    }
}
