using UnityEngine;

public class ScoreBone : MonoBehaviour
{
	public string boneName = "Bone";
	public float score = 1f;

	// Use this for initialization
	void Start()
	{

	}
}
