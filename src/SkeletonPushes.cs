/*
 * Two seconds after start, it repeatedly waits a random 0 to 4 seconds, then applies a random
 * impulse of up to 10 per axis to one random child rigidbody.
 */
using System.Collections;
using UnityEngine;

public class SkeletonPushes : MonoBehaviour
{
    Rigidbody[] rbodies;

    // Use this for initialization
    void Start()
    {
        rbodies = GetComponentsInChildren<Rigidbody>();
        StartCoroutine(RandomTimer());
    }

    void Update()
    {
    }

    IEnumerator RandomTimer()
    {
        yield return new WaitForSeconds(2);
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0f, 4f));
            rbodies[Random.Range(0, rbodies.Length)].AddForce(new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f)), ForceMode.Impulse);
        }
    }
}
