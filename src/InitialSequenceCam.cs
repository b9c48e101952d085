/*
 * Drives an intro camera through a list of preset shots around a vehicle in a shuffled order,
 * looping without end. On the state's Enter the shot order is shuffled once and the first shot is
 * placed. Each Exec computes how much of the current shot's duration has passed and moves the
 * camera and its look target linearly between the shot's start and end offsets. When that fraction
 * reaches 1, the timer restarts on the next shot. Offsets during playback are taken relative to a
 * frame built from the vehicle's track tangent and world up.
 */
using UnityEngine;
using System.Collections.Generic;
using SBS.Math;

public class InitialSequenceCam : MonoBehaviour
{
    /// <summary>
    /// Time at which the current shot began, on the FSM's clock.
    /// </summary>
    protected float startCamTimer;
    public VehiclePhysics vehicle;
    
    [System.Serializable]
    public class CameraAnimationData
    {
        public float duration;
        public Vector3 camPos;
        public Vector3 camTarget;
        public Vector3 camPosTo;
        public Vector3 camTargetTo;
        public float fov;
    }
    
    public List<CameraAnimationData> animationData = new List<CameraAnimationData>();
    /// <summary>
    /// A permutation of animationData indices; currentShuffleIndex walks through it, and
    /// animationDataIndex is the shot it points at.
    /// </summary>
    protected int[] animationShuffleIndices;
    protected int currentShuffleIndex;
    protected int animationDataIndex;
    
    protected VehicleTrackData vehicleTrackData;
    
    // Use this for initialization
    void Awake()
    {
        vehicleTrackData = vehicle.GetComponent<VehicleTrackData>();
    }
    
    public void OnInitialSequenceCamEnter(FiniteStateMachine.FSMObject self, float time)
    {
        InitializeShuffleIndices();
        ShuffleIndices();
        // Set to -1 so the first NextShuffleIndex lands on slot 0.
        currentShuffleIndex = -1;
        
        JumpToNewAnimationAndStart(time);
    }
    
    private void InitializeShuffleIndices()
    {
        animationShuffleIndices = new int[animationData.Count];
        for(int i = 0; i < animationData.Count; i++)
        {
            animationShuffleIndices[i] = i;
        }
    }
    
    /// <summary>
    /// Swaps each slot with a random slot from itself to the end, so shots play in a random order.
    /// </summary>
    private void ShuffleIndices()
    {
        // Stops one slot before the end, because the last slot can only swap with itself; with 0
        // or 1 shots nothing moves.
        for(int i = 0; i < animationData.Count - 1; i++)
        {
            int randomIndex = Random.Range(i, animationData.Count);
            SwapAnimationIndices(i, randomIndex);
        }
    }
    
    private void SwapAnimationIndices(int i, int indexOfNewElement)
    {
        int tmp = animationShuffleIndices[i];
        animationShuffleIndices[i] = animationShuffleIndices[indexOfNewElement];
        animationShuffleIndices[indexOfNewElement] = tmp;
    }
    
    public void OnInitialSequenceCamExec(FiniteStateMachine.FSMObject self, float time)
    {
        // Fraction of the shot played so far; for example, 1.5 s into a 3 s shot gives 0.5.
        float elapsedTime = (time - startCamTimer) / animationData[animationDataIndex].duration;
        UpdateCurrentAnimation(elapsedTime);
        
        //move to the next animation
        if(elapsedTime >= 1.0f)
        {
            // The finished shot was already posed at a fraction of 1 or more this frame, so its
            // end pose is reached, or slightly passed if the frame lands after the end.
            JumpToNewAnimationAndStart(time);
        }
    }
    
    public void OnInitialSequenceCamExit(FiniteStateMachine.FSMObject self, float time)
    {
    }
    
    private void JumpToNewAnimationAndStart(float time)
    {
        startCamTimer = time;
        NextShuffleIndex();
        SetupCameraAtAnimationStart();
    }
    
    private void NextShuffleIndex()
    {
        currentShuffleIndex++;
        // Wraps to the start of the same shuffled order, so the sequence repeats without
        // reshuffling.
        if(currentShuffleIndex >= animationData.Count)
        {
            currentShuffleIndex = 0;
        }
        animationDataIndex = animationShuffleIndices[currentShuffleIndex];
    }
    
    private void SetupCameraAtAnimationStart()
    {
        // The start pose uses the vehicle's own transform, while later frames use the
        // track-aligned frame from UpdateCurrentAnimation; the two match only when the vehicle
        // faces along the track.
        Vector3 startCamWorldSpacePos = vehicle.transform.TransformPoint(animationData[animationDataIndex].camPos);
        Vector3 startCamWorldSpaceLookAt = vehicle.transform.TransformPoint(animationData[animationDataIndex].camTarget);
        
        gameObject.transform.position = startCamWorldSpacePos;
        gameObject.transform.LookAt(startCamWorldSpaceLookAt, SBSVector3.up);
        gameObject.camera.fieldOfView = animationData[animationDataIndex].fov;
    }
    
    private void UpdateCurrentAnimation(float tCoeff)
    {
        SBSVector3 forward = vehicleTrackData.TokenTangent;
        SBSVector3 up = SBSVector3.up;
        // With up (0,1,0) and forward (0,0,1), up × forward gives (1,0,0), so the frame keeps x
        // right, y up and z forward.
        SBSVector3 right = SBSVector3.Cross(up, forward);
        
        SBSMatrix4x4 vehFrame = new SBSMatrix4x4();
        vehFrame.position = vehicle.transform.position;
        vehFrame.xAxis = right;
        vehFrame.yAxis = up;
        vehFrame.zAxis = forward;
        
        // Offsets are rotated by this frame and then added to the vehicle's position.
        InterpolatePosition(tCoeff, vehFrame);
        InterpolateLookAt(tCoeff, vehFrame);
    }
    
    private void InterpolatePosition(float tCoeff, SBSMatrix4x4 vehFrame)
    {
        Vector3 wsCamPosAtStart = vehicle.transform.position + vehFrame.MultiplyVector(animationData[animationDataIndex].camPos);
        Vector3 wsCamPosAtEnd = vehicle.transform.position + vehFrame.MultiplyVector(animationData[animationDataIndex].camPosTo);
        // Linear blend: tCoeff 0 gives the start offset and 1 gives the end offset.
        gameObject.transform.position = wsCamPosAtStart + (wsCamPosAtEnd - wsCamPosAtStart) * tCoeff;
    }
    
    private void InterpolateLookAt(float tCoeff, SBSMatrix4x4 vehFrame)
    {
        Vector3 wsCamTargetAtStart = vehicle.transform.position + vehFrame.MultiplyVector(animationData[animationDataIndex].camTarget);
        Vector3 wsCamTargetAtEnd = vehicle.transform.position + vehFrame.MultiplyVector(animationData[animationDataIndex].camTargetTo);
        // The look target is blended the same way, and world up keeps the camera from rolling.
        gameObject.transform.LookAt(wsCamTargetAtStart + (wsCamTargetAtEnd - wsCamTargetAtStart) * tCoeff, SBSVector3.up);
    }
}
