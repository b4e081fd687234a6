// Plain stand-ins for the standard image effects: PostEffectsBase (CustomPostProcessing's base:
// the support check and the auto-disable report) and DepthOfField (its focal size is kept; no blur
// is drawn).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool supportHDRTextures = true;
        protected bool isSupported = true;

        public virtual bool CheckResources()
        {
            Debug.LogWarning("CheckResources () for " + ToString() + " should be overwritten.");
            return isSupported;
        }

        protected bool CheckSupport(bool needDepth)
        {
            isSupported = true;
            return isSupported;
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
        }
    }

    public class DepthOfField : PostEffectsBase
    {
        public float focalSize = 0.05f;

        public override bool CheckResources() { return CheckSupport(true); }
    }
}
