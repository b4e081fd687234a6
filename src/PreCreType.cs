/*
 * At Awake, collects each direct child of this object into preCres, deactivates it, and records
 * the object's own name in typeName.
 */
using UnityEngine;

public class PreCreType : MonoBehaviour 
{
    [System.NonSerialized]
    public string typeName;

    void Awake()
    {
        typeName = gameObject.name;
        preCres = new GameObject[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            preCres[i] = transform.GetChild(i).gameObject;
            preCres[i].SetActive(false);
        }
    }
    public GameObject[] preCres;
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
