/*
 * Collects the distinct ScoreBones whose colliders stay inside this trigger while scoring is
 * switched on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScoreCounter : MonoBehaviour
{
    public bool doScoring = false;
    public List<ScoreBone> scoreBonesInside = new List<ScoreBone>();

    private void Start()
    {
    }

    private void LateUpdate()
    {
    }

    public void StartScoring()
    {
        this.doScoring = true;
        // Clearing on start means each scoring window counts only the bones found during that
        // window.
        this.scoreBonesInside.Clear();
    }

    public void StopScoring()
    {
        this.doScoring = false;
    }

    public IEnumerator OnTriggerStay(Collider coll)
    {
        // Waits one fixed step before checking doScoring, so a stay event that arrives just before
        // StopScoring is dropped.
        yield return new WaitForFixedUpdate();

        if (this.doScoring)
        {
            ScoreBone scoreBone = coll.GetComponent<ScoreBone>();
            // A bone may carry its ScoreBone on the collider's parent rather than on the collider
            // itself.
            if (scoreBone == null && coll.transform.parent != null)
            {
                scoreBone = coll.transform.parent.GetComponent<ScoreBone>();
            }

            if (scoreBone != null && !this.scoreBonesInside.Contains(scoreBone))
            {
                this.scoreBonesInside.Add(scoreBone);
            }
        }
    }
}
