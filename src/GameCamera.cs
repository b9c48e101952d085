/*
 * Singleton camera state machine. On OnLevelStarted it registers five states: an idle void state
 * plus follow-vehicle, trap, special-crash and intro-sequence states, whose callbacks live on
 * sibling components. It then enters the void state and sets manualUpdate. Shakes are forwarded as
 * a StartCamShake message to the same GameObject, and at level end a following camera gets a
 * closing interpolation.
 */
using UnityEngine;
using DALTETEC.Core;
using DALTETEC.Math;

public class GameCamera : FiniteStateMachine
{ 
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the asserts allow only one live GameCamera.
	/// </summary>
	protected static GameCamera instance = null;
    public static GameCamera Instance { get { return instance; } }

    public enum States
    {
        VoidState = -1,
        FollowVehicle = 0,
        TrapCam = 1,        // what trap will do, camera wise
        SpecialCrashCam = 2,// Special weapon hit
        InitialSequenceCam = 3
    }

    /// <summary>
    /// Shake parameters passed by SendMessage to whichever component on this object handles
    /// StartCamShake.
    /// </summary>
    public class ShakeData
    {
        public float time;
        public float duration;
        public float intensity;
        public bool progressive;

        public ShakeData(float _time, float _duration, float _intensity, bool _progressive)
        {
            time = _time;
            duration = _duration;
            intensity = _intensity;
            progressive = _progressive;
        }
    }


    public void StartShake(ShakeData shakeData)
    {
        SendMessage("StartCamShake", shakeData);
    }

    public void OnStart() 
    {
		Debug.Log("fsmObject " + fsmObject);
        fsmObject.AddState((int)States.VoidState, OnVoidEnter, OnVoidExec, OnVoidExit);

        // Each state's callbacks come from a component on this same GameObject. If that component
        // is absent, GetComponent returns null and this line throws.
        fsmObject.AddState((int)States.FollowVehicle, gameObject.GetComponent<FollowVehicle>().OnFollowVehicleEnter, gameObject.GetComponent<FollowVehicle>().OnFollowVehicleExec, gameObject.GetComponent<FollowVehicle>().OnFollowVehicleExit);

        fsmObject.AddState((int)States.TrapCam, gameObject.GetComponent<TrapCam>().OnTrapCamEnter, gameObject.GetComponent<TrapCam>().OnTrapCamExec, gameObject.GetComponent<TrapCam>().OnTrapCamExit);

        fsmObject.AddState((int)States.SpecialCrashCam, gameObject.GetComponent<SpecialCrashCam>().OnSpecialCrashCamEnter, gameObject.GetComponent<SpecialCrashCam>().OnSpecialCrashCamExec, gameObject.GetComponent<SpecialCrashCam>().OnSpecialCrashCamExit);
				
		fsmObject.AddState((int)States.InitialSequenceCam, gameObject.GetComponent<InitialSequenceCam>().OnInitialSequenceCamEnter, gameObject.GetComponent<InitialSequenceCam>().OnInitialSequenceCamExec, gameObject.GetComponent<InitialSequenceCam>().OnInitialSequenceCamExit);
		
        // Selected only after all states are added, so the void state already exists when chosen.
        State = (int)States.VoidState;
    }
	
	void OnLevelStarted()
	{ 
		Debug.Log("GAMECAMERA OnLevelStarted " + manualUpdate);
		OnStart();
		manualUpdate = true;
	}



	void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;
	}

	
	void OnLevelEnd()
	{
		// Only the follow camera gets the end-of-level interpolation; other states keep running
		// unchanged.
		if(State == (int)States.FollowVehicle) {
			FollowVehicle current = gameObject.GetComponent<FollowVehicle>(); 
			current.SetupCamInterp(new Vector3(3.5f, 1.5f, -6.0f), new Vector3(0, 0.25f , -1), TimeManager.Instance.MasterSource.TotalTime , 4.0f);
		}



	}

	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		instance = null;
	}

    void OnVoidEnter(FSMObject self, float time) 
    {
        Debug.Log("Camera OnVoidEnter");
    }

    void OnVoidExec(FSMObject self, float time) { }

    void OnVoidExit(FSMObject self, float time)
    {
        Debug.Log("Camera OnVoidExit");
    }
	
	
}
