/*
 * Scrolls a material's texture offset each frame; while TimeStopObject.isPaused is set, the
 * vertical scroll eases to zero and the collider turns solid, otherwise the scroll recovers and
 * the collider becomes a trigger.
 */
using UnityEngine;

public class AnimateSand : Activable {
	public Vector2 uvAnimationRate = new Vector2( 0.0f, 0.1f );
	public string textureName = "_MainTex";
	public int materialIndex;
	
	Vector2 uvOffset = Vector2.zero;
	Vector3 uvAnimationRateOriginal;
	
	void Awake(){
		uvAnimationRateOriginal = uvAnimationRate;
	}
	
	void LateUpdate()
	{
		uvOffset += (uvAnimationRate * Time.deltaTime);
		if (GetComponent<Renderer>().enabled)
		{
			GetComponent<Renderer>().materials[materialIndex].SetTextureOffset(textureName, uvOffset);
		}
		
		if (TimeStopObject.isPaused) {
			if (GetComponent<Collider> () != null) {
				GetComponent<Collider> ().isTrigger = false;
			}
			if (uvAnimationRate.y > 0.0f) {
				// Drops by deltaTime/10 per frame and stops at zero, so a rate of 0.1 halts after
				// one paused second.
				uvAnimationRate.y -= Mathf.Min(Time.deltaTime / 10.0f, uvAnimationRate.y);
			}

		} else {
			if (GetComponent<Collider> () != null) {
				GetComponent<Collider> ().isTrigger = true;
			}
			if (uvAnimationRate.y < uvAnimationRateOriginal.y) {
				uvAnimationRate.y += Mathf.Min(Time.deltaTime / 10.0f, uvAnimationRateOriginal.y - uvAnimationRate.y);
			}
		}
	}
}
