/*
 * Reparents each listed object under the transform of HQ.managerDefault, checking it against the
 * manager's current children. Runs once in Start and then removes this component.
 */
using UnityEngine;

public class AttachToManager : MonoBehaviour 
{
	public static ManagerDefault managerDefault;
	public GameObject[] objectsToAttach;
	
	void Start () 
	{
		// Refreshes the cached static reference whenever HQ.managerDefault points to a different
		// manager.
		if (managerDefault == null || managerDefault != HQ.managerDefault) {
			managerDefault = HQ.managerDefault;
		}
		
		for (int i = 0;i < objectsToAttach.Length; i++) {
			for (int z = 0;z < managerDefault.transform.childCount; z++) {
				if (managerDefault.transform.GetChild(z).gameObject == objectsToAttach[i]) {
					z = managerDefault.transform.childCount;
					Destroy(objectsToAttach[i]);
				} else if (z == managerDefault.transform.childCount - 1) {
					// Not among the children: attach it, and stop before it is checked against itself.
					objectsToAttach[i].transform.parent = managerDefault.transform;
					z = managerDefault.transform.childCount;
				}
			}
			
			// if manager has no children
			if (managerDefault.transform.childCount == 0) {
				objectsToAttach[i].transform.parent = managerDefault.transform;
			}
		}
			
		Destroy(this);
	}
}
