/*
 * Keeps inactive instances of one prefab, parented under this object. Initialize creates them (on
 * Start if InitOnStart is set), getObject takes the oldest from the front, and returnObject
 * deactivates and reparents an object and adds it to the back.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public GameObject PrefabToUse;
    public bool InitOnStart;
    public int PoolSize;

    private LinkedList<GameObject> ObjectsToUse = new LinkedList<GameObject>();

    private void Start() {
		if (InitOnStart) {
			Initialize(PoolSize);
		}
	}

    public void Initialize(int InitialSize)
    {
        for(int i = 0; i < InitialSize; i++)
        {
            GameObject obj = Instantiate(PrefabToUse, gameObject.transform);
            obj.SetActive(false);
            ObjectsToUse.AddLast(obj);
        }
    }

    public GameObject getObject()
    {
        if (ObjectsToUse.Count > 0) {
            GameObject ret = ObjectsToUse.First.Value;
            ObjectsToUse.RemoveFirst();
            return ret;
        } else {
            // An empty pool returns null rather than creating more, so callers must handle null.
            return null;
        }
    }

    public void returnObject(GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.parent = gameObject.transform;
        ObjectsToUse.AddLast(obj);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
