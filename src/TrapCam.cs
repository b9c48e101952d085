/*
 * Plays a scripted camera move for a trap event. SetInfo supplies world-space start and end
 * positions and look targets plus a length. Enter places the camera at the start and hands the
 * vehicle to the AI. Exec moves the position and target linearly over time while adding a random
 * shake to the look target, and StartCamShake can arm that shake at any time.
 */
using UnityEngine;
using SBS.Math;

public class TrapCam : MonoBehaviour 
{
    protected OTR_GameManager gameManager;
    public float startCamTimer;
    public float timeLength;
    public Vector3 camPos;
    public Vector3 camTarget;
    public Vector3 camPosTo;
    public Vector3 camTargetTo;
    public bool withRallentyEffect;
    
    protected bool noiseProgressive;
    protected SBSVector3 noise = new SBSVector3();
    /// <summary>
    /// World time at which the current shake ends; -1 means no shake has been armed yet.
    /// </summary>
    protected float noiseTimer = -1.0f;
    protected float noiseIntensity = 1.0f;
    protected float noiseDuration = 1.0f;
    
    public VehiclePhysics vehicle;
    
    public void StartCamShake(GameCamera.ShakeData _shakeData)
    {
        // A request is ignored only while the current shake is still running and the new intensity
        // is weaker; otherwise it replaces the shake.
        if(_shakeData.time - noiseTimer < 0.0f && _shakeData.intensity < noiseIntensity)
            return;
    
        noiseTimer = _shakeData.time + _shakeData.duration;
        noiseIntensity = _shakeData.intensity;
        noiseProgressive = _shakeData.progressive;
        noiseDuration = _shakeData.duration;
    }
    
    public void SetInfo(Vector3 _pos, Vector3 _targetPos, Vector3 _posTo, Vector3 _targetPosTo, float _length, bool _withRallentyEffect)
    {
        timeLength = _length;
        camPos = _pos;
        camTarget = _targetPos;
        camPosTo = _posTo;
        camTargetTo = _targetPosTo;
        withRallentyEffect = _withRallentyEffect;
    }
    
    public void OnTrapCamEnter(FiniteStateMachine.FSMObject self, float time)
    {
        Debug.Log("OnTrapCamEnter");
        
        // Let the AI drive the vehicle during the sequence...
        vehicle.gameObject.SendMessage("SetAIEnabled", true);
        
        startCamTimer = time;
        
        gameObject.transform.position = camPos;
        gameObject.transform.LookAt(camTarget, SBSVector3.up);
        gameObject.camera.fieldOfView = 35f;
    }
    
    public void OnTrapCamExec(FiniteStateMachine.FSMObject self, float time)
    {
        // Uses the fixed timestep as the smoothing step, not the master clock's delta.
        float delta = Time.fixedDeltaTime;
        
        bool useNoise = false;
        if(time - noiseTimer <= 0.0f)
           useNoise = true;
        
        if(useNoise)
        {
            float mul = 1.0f;
            // Progressive shakes shrink linearly to zero at their end; for example, a duration of
            // 2 with 0.5 s left gives 0.25.
            if(noiseProgressive)
                mul = (noiseTimer - time)/noiseDuration;
                
            SBSVector3 newNoise = new SBSVector3();
            newNoise.x = Random.Range(-noiseIntensity, noiseIntensity);
            newNoise.y = Random.Range(-noiseIntensity, noiseIntensity);
            newNoise.z = Random.Range(-noiseIntensity, noiseIntensity);
            newNoise *= mul;
            // Eases toward a new random offset each frame, or jumps fully once delta*3 reaches 1;
            // the branch below returns to zero faster once the shake ends.
            noise = SBSVector3.Lerp(noise, newNoise, SBSMath.Min(delta * 3.0f, 1.0f));
        }
        else
        {
            noise = SBSVector3.Lerp(noise, new SBSVector3(), SBSMath.Min(delta * 5.0f, 1.0f));
        }
        
        // t is not clamped, so while the state stays after game over the camera keeps moving along
        // the same line past camPosTo.
        float t = (time - startCamTimer) / timeLength;
        gameObject.transform.position = camPos + (camPosTo - camPos) * t;
        gameObject.transform.LookAt(camTarget + (camTargetTo - camTarget) * t + (Vector3)noise, SBSVector3.up);
        // When the game is over, the camera stays in this state and does not return to the follow camera;
        // gameManager is null until OnLevelStarted has run.
        if(t >= 1.0f && gameManager.GameOverType == OTR_GameManager.GameOverTypes.None)
        {
            FiniteStateMachine fsm = GameCamera.Instance.gameObject.GetComponent<FiniteStateMachine>();
            fsm.State = (int)GameCamera.States.FollowVehicle;
        }
    }
    
    public void OnTrapCamExit(FiniteStateMachine.FSMObject self, float time)
    {
        // Slow motion ends here, whichever way the state is left.
        TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;
    
        Debug.Log("OnTrapCamExit");
        
        // ...and hand the vehicle back
        vehicle.gameObject.SendMessage("SetAIEnabled", false);
        
        // Nitro power is set to zero when control is handed back.
        vehicle.EngineNitroPower = 0.0f;
    }   
    
    private void OnLevelStarted()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_GameManager>();
    }
}
