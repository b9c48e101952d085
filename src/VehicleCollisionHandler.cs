/*
 * Stores each physics step's velocity, position and angular velocity so the collision manager can
 * weigh hits by motion from before the latest step. Collisions with anything but driving surfaces
 * are reported to VehicleCollisionsManager, which calls OnHit back with an intensity that is
 * clamped and passed on as OnHitWithDamage.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleCollisionHandler : MonoBehaviour {
	
	public class VehicleCollisionData{
		public Collision collision;
		public float intensity;		 
	}
	
	protected Dictionary<string,Collision> collisions;
	protected Rigidbody rb;
	protected Vector3 prevVel;
	protected Vector3 prevPos;
	protected Vector3 prevAngVel;
	
	#region Accessors
	public Vector3 PrevVel{
		get {return prevVel;}
	}
	public Vector3 PrevPos{
		get {return prevPos;}
	}
	public Vector3 PrevAngVel{
		get {return prevAngVel;}
	}
	#endregion Accessors
	
	void Start(){
		rb = GetComponent<Rigidbody>();
		prevVel = new Vector3();
		prevPos = new Vector3();
		prevAngVel = new Vector3();
		collisions = new Dictionary<string,Collision>();
	}
	
	void FixedUpdate(){
		prevVel = rb.velocity;
		prevPos = rb.position;
		prevAngVel = rb.angularVelocity;
	}
	
	void OnCollisionEnter(Collision collision){
		
		if(collision.transform == null){
			return;
		}
		
		// Ground, road, straight and rise pieces are driving surfaces and never count as hits.
		if(collision.collider.name.StartsWith("Ground") ||
			collision.gameObject.name.Contains("Road") ||
			collision.gameObject.name.Contains("Stright") ||
			collision.gameObject.name.Contains("Straight") ||
			collision.gameObject.name.Contains("Rise")
		)
			return;
		
		
		VehicleCollisionsManager.Instance.OnCollision(gameObject, collision);
	}
	
	public void OnHit(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit){
		// Caps damage intensity: a static hit at relative speed 90 gives 45 from the manager,
		// clamped here to 35.
		vehicleCollisionHit.intensity = Mathf.Clamp(vehicleCollisionHit.intensity, 0.0f, 35.0f);
		gameObject.SendMessage("OnHitWithDamage", vehicleCollisionHit);
	}
}
