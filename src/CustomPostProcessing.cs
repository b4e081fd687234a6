/*
 * Blits each rendered frame through material. When there is no material or the effect is
 * unsupported, it passes the frame through unchanged.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
 
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CustomPostProcessing : PostEffectsBase {
 
	public Material material;

	/// <summary>
	/// A null material returns false before the support result is used.
	/// </summary>
	override public bool CheckResources () {
		CheckSupport (false);
     
		if (material == null) {
			return false;
		}
		if (!isSupported) {
			ReportAutoDisable ();
		}
		return isSupported;
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if (!CheckResources()) {
			Graphics.Blit (source, destination);
			return;
		}
		Graphics.Blit (source, destination, material);
	}
}
