/*
 * Keeps a fixed set of prefab instances parked inactive under this object and lends them out: pop
 * hands out the first inactive one and release parks it again. The pool never grows, and init must
 * run, through Awake or by hand, before pop or clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectRecyclePool : MonoBehaviour
{

    public string prefab;
    public int count = 10;
    public bool initWhenAwake = true;

    private List<GameObject> items;

    public void Awake()
    {
        if (initWhenAwake) { init(); }
    }

    public void init()
    {
        items = new List<GameObject>(count);
        for (int i=0;i<count;i++)
        {
            GameObject go = raldano.Util.loadPrefab(prefab, this.transform, false);
            // 동작을 하지 않게끔.
            go.SetActive(false);
            go.transform.localScale = Vector2.one;
            go.transform.localPosition = Vector2.zero;
            items.Add(go);
        }
    }

    public GameObject pop(Transform toParent)
    {
        foreach (var o in items)
        {
            // The bool test skips entries destroyed elsewhere; when every live entry is active,
            // null is returned.
            if (o && !o.activeSelf)
            {
                o.transform.SetParent(toParent);
                o.transform.localScale = Vector2.one;
                o.SetActive(true);
                return o;
            }
        }
        return null;
    }

    public void release(GameObject o)
    {
        // Does not check that the object came from this pool.
        o.SetActive(false);
        o.transform.SetParent(this.transform);
        o.transform.localScale = Vector2.one;
        o.transform.localPosition = Vector2.zero;
    }

    public void clear()
    {
        foreach(var o in items)
        {
            if (o)
            {
                GameObject.Destroy(o);
            }
        }
        items.Clear();
    }
}
