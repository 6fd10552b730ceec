/*
 * Moves the camera each physics step according to the entry on top of a state stack. The modes
 * are: following the player with a velocity-based lead, following with x clamped between two
 * bounds, or easing toward a fixed overview point. Other scripts push and pop states through
 * StartOverview/StopOverview and SetBounds/RemoveBounds. FocusCamera runs a coroutine that moves
 * the camera itself while FOCUSING is on top. Shake is one shared intensity that every mode adds
 * as random jitter, and overlapping ShakeCamera calls add up. Awake registers the object as
 * GameMaster.mainCamera and seeds the bottom entry of the stack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class CameraControl : MonoBehaviour
{
    ///	**************************************************	VARIABLES FOR EDITION	**************************************************	///

    public enum CameraState
    {
        FOLLOWING,
        FOCUSING,
        OVERVIEWING,
        STATIC,
        FOLLOWING_BOUNDS
    }

    [Tooltip("Camera distance from player.")]
    public Vector3 distance;
    [Tooltip("How much the player's movement influences the camera.")]
    public Vector2 velocityWeights;
    [Tooltip("Speed to fully use the velocity weights."), Range(0f, 1f)]
    public float velocityTimeSpeed;

    public float baseCameraSmooth;

    /// <summary>
    /// Per-step Lerp factor used only by FOLLOWING. It starts at 0, SetCameraSmooth drops it back
    /// to 0, and FixedUpdate raises it by 0.005 per step up to baseCameraSmooth, e.g. 20 steps for
    /// a base of 0.1.
    /// </summary>
    float currentCameraSmooth;
    /// <summary>
    /// Lead offset, eased each step toward player velocity times velocityWeights.
    /// </summary>
    Vector2 velocityWeightsResult;
    [HideInInspector]
    public float shakeIntensity;
    Vector3 overviewPosition;
    float leftBound, rightBound;

    [Tooltip("Static base state, for scenes that don't have the camera following the player.")]
    public bool baseStatic;

    public static bool bloomEnabled = false;
    public static bool blurEnabled = false;

    public string direction;


    /// <summary>
    /// Stack of boxed CameraState values. Only the last entry is read. Pops remove the last
    /// matching entry rather than the top, so states can be removed out of order.
    /// </summary>
    ArrayList state;
	
	/// 	**************************************************	FUNCTIONS	**************************************************	///

	void Awake()
    {
        GameMaster.mainCamera = gameObject;
        state = new ArrayList();

        // STATIC falls to the default case, so with it at the bottom the camera stays put unless
        // another state is pushed.
        if (baseStatic)
        {
            state.Add(CameraState.STATIC);
        }
        else
        {
            state.Add(CameraState.FOLLOWING);
            // Snaps to the follow offset at once; this does nothing if the player isn't registered
            // yet.
            CameraReset();
        }
    }


    void FixedUpdate()
    {
        // Without a player nothing moves in any state, but the smoothing recovery below still
        // runs.
        if (GameMaster.player != null)
        {
            switch ((CameraState)state[state.Count - 1])
            {
                case CameraState.OVERVIEWING:
                    gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, overviewPosition + Random.insideUnitSphere * shakeIntensity, 0.03f);
                    break;
                case CameraState.FOLLOWING:
                    // Example: velocity.x 4 and weight 0.5 give a target lead of 2. With
                    // velocityTimeSpeed 0.1 the lead grows to 0.2, then 0.38, and so on.
                    velocityWeightsResult = Vector2.Lerp(velocityWeightsResult, new Vector2(GameMaster.playerMovement.velocity.x * velocityWeights.x, GameMaster.playerMovement.velocity.y * velocityWeights.y), velocityTimeSpeed);
                    // z comes from distance.z alone, not from the player's z plus distance.z as in
                    // CameraReset.
                    gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, new Vector3(GameMaster.player.transform.position.x + distance.x + velocityWeightsResult.x, GameMaster.player.transform.position.y + distance.y + velocityWeightsResult.y, distance.z) + Random.insideUnitSphere * shakeIntensity, currentCameraSmooth);
                    break;
                case CameraState.FOLLOWING_BOUNDS:
                    Vector3 targetPos = new Vector3(GameMaster.player.transform.position.x + distance.x, GameMaster.player.transform.position.y + distance.y, distance.z);
                    // Only x is clamped. y follows the player freely, and the velocity lead is not
                    // applied in this mode.
                    if (targetPos.x < leftBound)
                    {
                        targetPos.x = leftBound;
                    }
                    else if (targetPos.x > rightBound)
                    {
                        targetPos.x = rightBound;
                    }
                    targetPos += Random.insideUnitSphere * shakeIntensity;


                    gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, targetPos, 0.1f);
                    break;
                // FOCUSING and STATIC land here; during a focus the coroutine owns the position.
                default:
                    break;
            }
        }

        if (currentCameraSmooth < baseCameraSmooth)
        {
            currentCameraSmooth = Mathf.Clamp(currentCameraSmooth += 0.005f, 0f, baseCameraSmooth);
        }
    }


    public void SetCameraPos(Vector3 targetPos)
    {
        gameObject.transform.position = targetPos;
    }


    public void FocusCamera(float moveTime, float stillTime, Vector3 focusPosition)
    {
        StartCoroutine(BeginFocus(moveTime, stillTime, focusPosition));
	}

    IEnumerator BeginFocus(float moveTime, float stillTime, Vector3 focusPosition)
    {
        state.Add(CameraState.FOCUSING);
        Vector3 priorPosition = transform.position;
        float timeNormalized = 0;

        // time counts down from 1 to 0 over moveTime seconds. 0.5 + cos(time*pi)/2 maps it to 0 at
        // the start, 0.5 halfway and 1 at the end, an ease-in-out curve.
        float time = 1;
        while (time > 0)
        {
            timeNormalized = 0.5f + (Mathf.Cos(time * Mathf.PI) / 2);
            Vector3 targetPos = Vector3.Lerp(priorPosition, focusPosition, timeNormalized);
            // Lerping 0.1 of the way toward the jittered point applies only a tenth of
            // shakeIntensity.
            gameObject.transform.position = Vector3.Lerp(targetPos, targetPos + Random.insideUnitSphere * shakeIntensity, 0.1f);
			yield return null;
            time -= Time.deltaTime / moveTime;
		}

		time = stillTime;
        while (time > 0)
        {
			gameObject.transform.position = Vector3.Lerp(focusPosition, focusPosition + Random.insideUnitSphere * shakeIntensity, 0.1f);
			yield return null;
            time -= Time.deltaTime;
        }

        // Removes the last FOCUSING entry, so each of several overlapping focuses removes one.
        state.RemoveAt(state.LastIndexOf(CameraState.FOCUSING));
    }


    public void StartOverview(Vector3 ovPosition)
    {
        state.Add(CameraState.OVERVIEWING);
        overviewPosition = ovPosition;
    }

    public void StopOverview()
    {
        // Needs a matching StartOverview; otherwise LastIndexOf returns -1 and RemoveAt throws.
        state.RemoveAt(state.LastIndexOf(CameraState.OVERVIEWING));
    }


    public void ShakeCamera(float intensity, float duration)
    {
        StartCoroutine(CameraShake(intensity, duration));
    }

    IEnumerator CameraShake(float intensity, float duration)
    {
        // Adding and later subtracting the same amount lets overlapping shakes stack and unwind
        // independently. The wait uses scaled time.
        shakeIntensity += intensity;
        yield return new WaitForSeconds(duration);
        shakeIntensity -= intensity;
    }


    public void SetBounds(float newLeftBound, float newRightBound)
    {
        leftBound = newLeftBound;
        rightBound = newRightBound;

        // Each call pushes another entry but overwrites the shared bounds, so the latest bounds
        // apply to every pushed entry.
        state.Add(CameraState.FOLLOWING_BOUNDS);
    }

    public void RemoveBounds()
    {
        state.RemoveAt(state.LastIndexOf(CameraState.FOLLOWING_BOUNDS));
        // Snaps straight to the player offset rather than easing back.
        CameraReset();
    }


    public void CameraReset()
    {
        if (GameMaster.player != null)
        {
            gameObject.transform.position = GameMaster.player.transform.position + distance;
        }
    }


    public void SetCameraSmooth()
    {
        currentCameraSmooth = 0;
    }
}
