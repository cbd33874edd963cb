/*
 * Unwrap instantiates Prefab as a child at the local origin. A repeat call logs an error but still
 * creates another copy.
 */
using UnityEngine;

public class PrefabWrapper : MonoBehaviour
{
    public GameObject Prefab;
    bool generated = false;

    void Start() {

    }

    public GameObject Unwrap() {
        if (generated) {
            Debug.LogErrorFormat("wtf man!?");
        }
        
        GameObject obj = Instantiate(Prefab, this.gameObject.transform);
        obj.transform.localPosition = Vector3.zero;
        generated = true;
        return obj;
    }

    void Update()
    {

    }
}
