/*
 * Blends the camera from a given start pose toward wherever other scripts placed it this frame,
 * until the blend factor reaches 1. It runs in LateUpdate, after those Update calls.
 */
using UnityEngine;

public class CameraInterpolator : MonoBehaviour
{
    #region Vars
    private Vector3     startPosition;
    private Quaternion  startRotation;

    private float       interpSpeed;
    /// <summary>
    /// A negative value means idle. StartInterpolation sets it to 0, and ResetRace or OnReset
    /// cancel the blend.
    /// </summary>
    private float       lerpTime = -1.0f;
    #endregion

   public void StartInterpolation( Vector3 _startPosition, Quaternion _startRotation, float _interpSpeed)
    {
        startPosition = _startPosition;
        startRotation = _startRotation;
        lerpTime = 0;
        interpSpeed = _interpSpeed;
    }

	void ResetRace()
	{
		lerpTime = -1;
	}
	
	void OnReset()
	{
		lerpTime = -1;
	}
	
    void LateUpdate()
    {
        if( lerpTime < 0 )
            return;

        float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;

        lerpTime += deltaTime * interpSpeed;
        // With interpSpeed 2 the blend finishes after 0.5 s of master time.
        lerpTime = Mathf.Clamp01( lerpTime );

        // Factor 0 snaps the camera fully to the stored start, and factor 1 leaves the pose set by
        // other scripts.
        transform.rotation = Quaternion.Lerp( startRotation, transform.rotation, lerpTime );
        transform.position = Vector3.Lerp( startPosition, transform.position, lerpTime ); 

        if( lerpTime >= 1.0f )
            lerpTime = -1.0f;
    }

}
