/*
 * Holds two GameObject arrays set in the inspector; Start does nothing.
 */
using UnityEngine;

public class Predefines : MonoBehaviour
{
	public GameObject[] objects;
	public GameObject[] objects2;

	void Start ()
	{
		
	}
}
