/*
 * Runs as a camera FSM state. SetupSpecialCrashCam must first supply the shot type and the crash
 * object. Enter records the start time and turns on the target's AI, and Exec places the camera
 * again on every frame. Exit switches the target's AI back off and resets the time multiplier to
 * 1.
 */
using UnityEngine;
using SBS.Math;

/// <summary>
/// Short crash close-up: the camera sits at a preset offset from the target, turns halfway toward
/// the crash object, and returns to the follow camera after 1.5 s.
/// </summary>
public class SpecialCrashCam : MonoBehaviour 
{
    public Transform target;
    protected GameObject crashGameobject;
    protected float startTime;
    protected float fieldOfView;
    protected Transform targetCrash;
    protected SBSVector3 camSourceOffset;
    protected SBSVector3 camTargetOffset;
    protected bool firstTime;
    /// <summary>
    /// Selects one of five preset offset pairs; any other value keeps whatever offsets the fields
    /// already hold.
    /// </summary>
    protected int specialCrashType = 1;
    protected float camIntTimer = -1.0f;
    
    public void SetupSpecialCrashCam(int type, GameObject g)
    {
        specialCrashType = type;
        crashGameobject = g;
    }
    
    public void OnSpecialCrashCamEnter(FiniteStateMachine.FSMObject self, float time)
    {
        Debug.Log("OnSpecialCrashCamEnter");
        startTime = time;
        fieldOfView  = 40f;
    
        target.gameObject.SendMessage("SetAIEnabled", true);
        
        firstTime = true;
    }
    
    public void OnSpecialCrashCamExec(FiniteStateMachine.FSMObject self, float time)
    {
        float delta = TimeManager.Instance.MasterSource.DeltaTime;
        // Eases the field of view toward 40 by a fraction delta each frame; for example, a fov of
        // 60 with delta 0.02 gives 59.6.
        gameObject.camera.fov += (fieldOfView - gameObject.camera.fov) * delta;
        // Last frame's rotation, used below to smooth the new one.
        Quaternion oldRot = gameObject.transform.rotation;
        
        // Cases 1 and 2 put the camera on the target's right, 4 and 5 on its left, and 3 in the
        // middle; each sits 2 to 3.2 units ahead and looks back at a point 1 unit behind.
        switch(specialCrashType)
            {
            case 1:
                    camSourceOffset = new SBSVector3(1.3f,0.1f,2);
                    camTargetOffset = new SBSVector3(1.4f,0.35f,-1);
                    break;
            case 2:
                    camSourceOffset = new SBSVector3(1.25f,-0.1f,2.25f);
                    camTargetOffset = new SBSVector3(1.4f,0.25f,-1);
                    break;
            case 3:
                    camSourceOffset = new SBSVector3(0.0f,0.5f,3.2f);
                    camTargetOffset = new SBSVector3(0.0f,0.3f,-1);
                    break;
            case 4:
                    camSourceOffset = new SBSVector3(-1.3f,0.1f,2);
                    camTargetOffset = new SBSVector3(-1.4f,0.35f,-1);
                    break;
            case 5:
                    camSourceOffset = new SBSVector3(-1.25f,-0.1f,2.25f);
                    camTargetOffset = new SBSVector3(-1.45f,0.25f,-1);
                    break;
            }
        
        // Place the camera relative to the target
        Vector3 wsSourcePosition = target.transform.TransformPoint(camSourceOffset);
        gameObject.transform.position = wsSourcePosition;
        gameObject.transform.LookAt(target.transform.TransformPoint(camTargetOffset));
    
        // Base on crash position, alter the cam rotation 
        Quaternion q1 = gameObject.transform.rotation; 
        gameObject.transform.LookAt(crashGameobject.transform.position);
        Quaternion q2 = gameObject.transform.rotation;
        // Turns the camera halfway between looking along the preset and looking at the crash
        // object.
        gameObject.transform.rotation = Quaternion.Slerp(q1,q2,0.5f);
        
        // After the first frame, the camera moves 80% of the way from last frame's rotation, which
        // damps jitter.
        if(!firstTime)
            gameObject.transform.rotation = Quaternion.Slerp(oldRot,gameObject.transform.rotation,0.8f);
        
        firstTime = false;
        
        // Leaves the state once more than 1.5 s of FSM time has passed since Enter.
        if(time - startTime > 1.5f)
        {
            FiniteStateMachine fsm = GameCamera.Instance.gameObject.GetComponent<FiniteStateMachine>();
            fsm.State = (int)GameCamera.States.FollowVehicle;
        }
    }
    
    public void OnSpecialCrashCamExit(FiniteStateMachine.FSMObject self, float time)
    {
        Debug.Log("OnSpecialCrashCamExit");
        TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;
        
        target.gameObject.SendMessage("SetAIEnabled", false);
    }   
}
