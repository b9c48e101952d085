/*
 * Watches for a player vehicle driving into a trap zone during a race. It stays disabled until the
 * OnLevelStarted message looks up the managers and enables it. On a hit it broadcasts
 * TrapActivation to the trap, plays the trap sound, gives the trap camera its path and a shake,
 * and switches the camera state machine to the trap view. It then deactivates itself, so each
 * trigger fires once.
 */
using UnityEngine;

public class TrapTrigger : MonoBehaviour {
	
	public GameObject trapGo;
	
	public GameObject camSourceStart;
	public GameObject camTargetStar;
	public GameObject camSourceEnd;
	public GameObject camTargetEnd;
	
	protected OTR_GameManager gameManager;
	protected OTR_Interface interfaces;
	protected OTR_SoundsManager soundsManager;
	
	protected bool _aiEnabled = false;
	
	void Start()
	{
		// Keeps OnTriggerEnter inert until OnLevelStarted has filled the manager references it
		// uses.
		enabled = false;
	}
	
	void OnLevelStarted()
	{
		Debug.Log("TRAPTRIGGER RECEIVE MSG OnLevelStarted "+gameObject.name);
		
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_GameManager>();
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<OTR_Interface>();
		enabled = true;
		soundsManager = GameObject.Find("OTR_SoundsManager").GetComponent<OTR_SoundsManager>();
		
	}
	
	void OnTriggerEnter(Collider other)
	{
		
		// Ignored while disabled, while the player is AI-driven and outside the Race state.
		if(_aiEnabled || !enabled)
			return;
		if(gameManager.GameState != OTR_GameManager.GameStates.Race)
		{
			return;
		}
		
		VehiclePhysics vp = other.gameObject.GetComponent<VehiclePhysics>();
		if(vp != null)
		{
			// BroadcastMessage reaches the trap's parent and all its children, so every
			// TrapBehaviour under that parent is activated.
			trapGo.transform.parent.BroadcastMessage("TrapActivation");
			soundsManager.OnTrapActivation();
			bool goCamTrap = true;
			if(goCamTrap){
				vp.EngineNitroPower = 1.0f;
				TrapCam trapCam = GameCamera.Instance.gameObject.GetComponent<TrapCam>();
				
				Vector3 sourceStart = camSourceStart.transform.position;
				Vector3 targetStart = camTargetStar.transform.position;
				Vector3 sourceEnd = camSourceEnd.transform.position;
				Vector3 targetEnd = camTargetEnd.transform.position;
				
				bool loop = true;
				
				// Normal traps loop a 2.5 second camera move; the Final trap plays a single 10
				// second move.
				float duration = 2.5f;
				if(trapGo.GetComponent<TrapBehaviour>().trapType == TrapBehaviour.TrapType.Final){
					duration = 10.0f;
					loop = false;
				}
				
				trapCam.SetInfo(sourceStart,targetStart,sourceEnd,targetEnd,duration, loop);
			
				////////SHAKE CAM
				GameCamera.ShakeData camShake = new GameCamera.ShakeData( 
					TimeManager.Instance.MasterSource.TotalTime,
					3.0f, 8.0f,true);
				GameCamera.Instance.StartShake(camShake);
				
				trapCam.StartCamShake( camShake );
				
				
				FiniteStateMachine fsm = GameCamera.Instance.gameObject.GetComponent<FiniteStateMachine>();
			
				// TrapBehaviour keeps running until this camera state ends, then deactivates
				// itself.
				fsm.State = (int)GameCamera.States.TrapCam;
			}
			gameObject.active = false;
		}	
		
	}
	
	/// <summary>
	/// While the player is driven by AI, the trap is not triggered.
	/// </summary>
	public void IsPlayerAiEnabled(bool flag){
		_aiEnabled = flag;
	}
}
