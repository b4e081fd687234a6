using UnityEngine;

public class SkeletonParent : MonoBehaviour
{
    public SkeletonParent()
    {
    }

    void Start()
    {
    }
}
