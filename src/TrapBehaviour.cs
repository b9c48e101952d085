/*
 * Runs a trap that plays its activation animation, plus an optional effects animation, once when
 * activated and heavily damages bodies inside its trigger volume. Non-trigger colliders that enter
 * before the damage phase are collected in innerGos and removed again if they leave. Once the
 * activation clip passes its halfway point, Update damages everything still collected and clears
 * the list. After that, OnTriggerEnter damages newcomers immediately. When the game camera leaves
 * the trap camera state, the trap switches its whole object off.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapBehaviour : MonoBehaviour {
	
	public enum TrapType { 
		
		
		Gru = 1 ,
		Overpass = 2,
		HighVoltageTower = 3,
		Silos = 4,
		
		Sign = -1,
		Gate = -3,
		Final = -4, 

	}
	/// <summary>
	/// Set by TrapActivation and cleared in Update when the camera leaves the trap view;
	/// TrapTrigger reaches it by broadcasting TrapActivation.
	/// </summary>
	protected bool _activated = false;
	/// <summary>
	/// Set once the activation clip is past halfway and never reset, so the collected bodies are
	/// damaged a single time.
	/// </summary>
	protected bool _particlesActivated = false;
	
	protected Transform trap;
	protected Transform trapfx;
	public TrapType trapType;
	
	protected List<GameObject> innerGos = new List<GameObject>();
	protected List<Transform> policeBlockCars = new List<Transform>();
	
	protected List<BoxCollider> rbStaticList = new List<BoxCollider>();
	public List<GameObject> trapActivatorList = new List<GameObject>();
	
	
	
	#region Accessors
	public bool Activated{
		get { return _activated;}
		set {_activated = value;}
	}

	#endregion Accessors
	
	/// <summary>
	/// Repeat calls are ignored while the trap is active, so sound and animations start once.
	/// </summary>
	public void TrapActivation(){
		if(!_activated){
			Debug.Log("******** Activate TRAP ");
			if(audio != null)
			{
				SoundsManager.Instance.PlaySource(audio);
			}
			_activated = true;
			trap.animation.Play();
			if(trapfx != null){
				trapfx.animation.Play();
			}
		}
	}
	
	
	public void TrapBlendedOut()
	{
	}
	
	void Start(){
		Debug.Log("******** TrapCartBehaviour Start: ");
		_activated = false;
		trap = transform.Find("trap");
		trap.animation["trap_activation"].wrapMode = WrapMode.Once;
		trap.animation["trap_activation"].speed = 1.0f;
		trap.animation.Stop();
		
		// Each trap type picks the clip name on the effects child; types with no case here keep an
		// empty name.
		string fxName = string.Empty;
		switch(trapType)
		{
			case TrapBehaviour.TrapType.Silos: fxName="trap_silos_fx"; break;
			case TrapBehaviour.TrapType.HighVoltageTower: fxName="trap_highvolt_fx"; break;
			case TrapBehaviour.TrapType.Overpass: fxName="trap_overp_fx"; break;
			case TrapBehaviour.TrapType.Gru: fxName="trap_gru_fx"; break;
			case TrapBehaviour.TrapType.Final: fxName="trap_overp_fx"; break;
		}
		trapfx = transform.Find("trap_fx");
		if(trapfx !=null){
			Debug.Log("TRAPFX "+gameObject.transform.parent.name+" "+fxName);
			trapfx.animation[fxName].wrapMode = WrapMode.Once;
			trapfx.animation[fxName].speed = 1.0f;
			trapfx.animation.Stop();
		}
		
		// Random.Range with ints excludes the upper bound, so one index from 0 to Count-1 is
		// picked; with four activators and a pick of 2, only element 2 stays active and the rest
		// are switched off.
		int activatorToDisable = Random.Range(0,trapActivatorList.Count);
		for(int i = 0;i<trapActivatorList.Count;i++){
			trapActivatorList[i].SetActiveRecursively(i==activatorToDisable);
			Debug.Log("trapActivatorList["+i+"] "+(i==activatorToDisable));
		}
		
	}

	void OnTriggerEnter(Collider collider) 
	{
		// Trigger colliders such as other volumes are ignored here and in OnTriggerExit.
		if (collider.isTrigger)
			return;
		
		if(_activated && _particlesActivated)
		{
			Health health = collider.gameObject.GetComponent<Health>();
			if(health  != null){
				// Bodies whose Health object is named veh_chassis_rb are skipped.
				if(health.name != "veh_chassis_rb" ){
					VehiclePhysicsSimple veh = collider.gameObject.GetComponent<VehiclePhysicsSimple>();
					if(veh !=null){
						// A late entrant is slowed to a tenth of its speed, harder than the 0.3
						// applied to bodies already inside at the damage moment.
						veh.rigidbody.velocity = veh.rigidbody.velocity *0.1f;
					}
					health.ApplyDamage(100000.0f, Vector3.zero);
				}
				
			}
		}
		else
			innerGos.Add(collider.gameObject);
	}

	void OnTriggerExit(Collider collider)
	{
		if (collider.isTrigger)
			return;
		
		innerGos.Remove(collider.gameObject);
	}

	void Update(){
		if(_activated){
			float normalizedTime = trap.animation["trap_activation"].normalizedTime;
			
			// Past halfway the clip is taken to reach the hit; earlier entrants are only
			// remembered.
			if( !_particlesActivated && normalizedTime > 0.50f){
				_particlesActivated = true;
				foreach (GameObject innerGo in innerGos) {
					// Bodies destroyed since they entered leave null entries, which are skipped.
					if(innerGo == null){
						continue;
					}
					
					Health health = innerGo.gameObject.GetComponent<Health>();
					if(health  != null){	
						if(health.name != "veh_chassis_rb" ){
							VehiclePhysicsSimple veh = innerGo.GetComponent<VehiclePhysicsSimple>();
							if(veh !=null){
								veh.rigidbody.velocity = veh.rigidbody.velocity *0.3f;
							}
							health.ApplyDamage(100000.0f,Vector3.zero);
						}
					}
				}
				
				innerGos.Clear();	
			}
		}
		
		// Switching the camera away from the trap view ends the trap and deactivates this object
		// with all its children.
		if(_activated && GameCamera.Instance.State != (int)GameCamera.States.TrapCam){
			_activated = false;
			gameObject.SetActiveRecursively(false);
			
		}
		
	}
	
}
