/*
 * Registers this component as HQ.main in Awake; its other Unity callbacks are empty.
 */
using UnityEngine;

public class ManagerMain : MonoBehaviour
{
    void Awake()
    {
        HQ.main = this;
    }

    void Start()
    {
        
    }

    void OnLevelWasLoaded()
    {

    }

    void Update()
    {
        
    }
}
