/*
 * Keeps the HSV material of this object's own HSVSpriteBase equal to the target's. Each frame it
 * compares the two and applies the target's material instantly whenever they differ.
 */
using UnityEngine;

public class MimicHSV : HSVSpriteBase 
{
    public HSVSpriteBase targetHSV;
    HSVSpriteBase myHSV;
    HSVMaterial myHSVMat;

	// Use this for initialization
	void Start () 
    {
        // Because MimicHSV is itself an HSVSpriteBase, this lookup can return this very component.
        myHSV = GetComponent<HSVSpriteBase>();

        if (myHSV == null)
        {
            Debug.LogError("Mimic wanted, but I am not an HSVSpriteBase");
            Destroy(this);
        }

        myHSVMat = HSVMaterial.GetHSVMat(myHSV.hsvgraphic.material);
	}
	
	// Update is called once per frame
	void Update () 
    {
        HSVMaterial targetHSVMat = HSVMaterial.GetHSVMat(targetHSV.hsvgraphic.material);

        if (!HSVMaterial.CompareHSVMat(targetHSVMat, myHSVMat))
        {
            // A time of 0 applies the target values at once.
            myHSV.ShiftHSVMat(targetHSVMat, 0.0f, HQ.MathEasing.types.Linear, false);
            // Caching the applied material means a shift is issued only when the target actually
            // changes.
            myHSVMat = targetHSVMat;
        }
	}
}
