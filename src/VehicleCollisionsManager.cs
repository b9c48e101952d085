/*
 * Collects vehicle collisions reported during physics steps and turns them into damage hits once
 * per frame. Pairs are keyed by instance ids in both orders, so each pair of colliding objects is
 * handled once. A hit on an object without a handler gets half the relative speed. Between two
 * handled vehicles, the relative speed is split by how much each car's previous horizontal
 * velocity pushed into the contacts, and a police car triples the other car's share. The collected
 * pairs are dropped after every Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleCollisionsManager : MonoBehaviour {

	public class VehicleCollisionData{
        public GameObject go;
        public Collision collision;   
    } 

	public class VehicleCollisionHit{
        public GameObject go;
		public Collision collision;
		public float intensity;		 
	}

	#region Singleton
	protected static VehicleCollisionsManager instance = null;
	public static VehicleCollisionsManager Instance{
		get { return instance;}
	}
	#endregion Singleton
	
	#region Singleton
	/// <summary>
	/// Only one manager may exist; OnDestroy clears the reference so a new one can register.
	/// </summary>
	void Awake(){
		SBS.Core.Asserts.Assert(null == instance);
		instance = this;
	}
	
	void OnDestroy(){
		SBS.Core.Asserts.Assert(this == instance);
		instance = null;
	}
	#endregion Singleton
	
	protected Dictionary<string,VehicleCollisionData> collisions;
	
	void Start(){
		collisions = new Dictionary<string, VehicleCollisionData>();
	}
	
	void Update(){
		
		foreach(KeyValuePair<string,VehicleCollisionData> kv in collisions){
            GameObject go = kv.Value.go;
            Collision collision = kv.Value.collision;
            
			// Skips pairs where either object was destroyed between the collision and this frame's
			// update.
			if(go != null && collision.collider != null){
				
				VehicleCollisionHandler vehicleCollisionHandler = go.GetComponent<VehicleCollisionHandler>();
				VehicleCollisionHandler vehicleCollisionHandlerCollider = collision.gameObject.GetComponent<VehicleCollisionHandler>();
				if(vehicleCollisionHandlerCollider == null){
					
					
					VehicleCollisionHit vehicleCollisionHit = new VehicleCollisionHit();
					vehicleCollisionHit.go = collision.gameObject;
					// Against a non-vehicle the hit is half the relative speed: 20 gives intensity
					// 10.
					vehicleCollisionHit.intensity = collision.relativeVelocity.magnitude * 0.5f;
					vehicleCollisionHit.collision = collision;
					vehicleCollisionHandler.OnHit(vehicleCollisionHit);
				}else{
					float dirCheckGo0 = 0.0f;
					float dirCheckGo1 = 0.0f;
					
					// The previous velocity is split into its world X and Z parts; vertical motion
					// plays no part.
					Vector3 col_v = Vector3.Dot (vehicleCollisionHandler.PrevVel, Vector3.right)*Vector3.right;
					Vector3 col_h = Vector3.Dot (vehicleCollisionHandler.PrevVel, Vector3.forward)*Vector3.forward;
					for(int i=0; i<collision.contacts.Length; i++)
                    {
						// This car uses reversed contact normals and the other car uses them as
						// given, so both sums measure motion into the other car.
						Vector3 n = -collision.contacts[i].normal;
						float dir_col_v = Vector3.Dot (n.normalized, col_v);
						float dir_col_h = Vector3.Dot (n.normalized, col_h);
						
						// Only positive parts add, so a car moving away from the contact adds
						// nothing, and more contacts give larger sums.
						if(dir_col_v > 0.0f)
							dirCheckGo0 += dir_col_v;
						if(dir_col_h > 0.0f)	
							dirCheckGo0 += dir_col_h;
					}
					
					col_v = Vector3.Dot (vehicleCollisionHandlerCollider.PrevVel, Vector3.right)*Vector3.right;
					col_h = Vector3.Dot (vehicleCollisionHandlerCollider.PrevVel, Vector3.forward)*Vector3.forward;
					for(int i=0; i<collision.contacts.Length; i++)
                    {
						Vector3 n = collision.contacts[i].normal;
						float dir_col_v = Vector3.Dot (n.normalized, col_v);
						float dir_col_h = Vector3.Dot (n.normalized, col_h);
						
						if(dir_col_v > 0.0f)
							dirCheckGo1 += dir_col_v;
						if(dir_col_h > 0.0f)
							dirCheckGo1 += dir_col_h;
					}
					
					float coefGo0 = 0.0f;
					float coefGo1 = 0.0f;
					
					if(dirCheckGo0 < 0.0f){ // si nos ha pegau contra la direccion ;)
						coefGo0 = 1.0f;
					}else if(dirCheckGo1 < 0.0f){ // si ha pegau contra la direccion ;)
						coefGo1 = 1.0f;
					}else if(dirCheckGo0 + dirCheckGo1 == 0.0f){
						// Neither car drove into the other: they share the hit.
						coefGo0 = 0.5f;
						coefGo1 = 0.5f;
					}else{
						// The car pushing less takes more: with sums 3 and 1, car 0 gets 0.25 and
						// car 1 gets 0.75.
						coefGo0 = Mathf.Clamp(1.0f - dirCheckGo0 / (dirCheckGo0 + dirCheckGo1),0.0f,1.0f);
						coefGo1 = Mathf.Clamp(1.0f - dirCheckGo1 / (dirCheckGo0 + dirCheckGo1),0.0f,1.0f);
		
					}
					// The shares are scaled by the relative speed: 0.25 and 0.75 at speed 20 give
					// 5 and 15.
					coefGo0 *= collision.relativeVelocity.magnitude;
					coefGo1 *= collision.relativeVelocity.magnitude;
					
					// A police car at either end triples the damage taken by the other car.
					if(go.GetComponent<PoliceAI>() != null){
						coefGo1 *= 3.0f;
					}
					
					if(collision.gameObject.GetComponent<PoliceAI>() != null){
						coefGo0 *= 3.0f;
					}
					
					// Each car receives a hit naming the other object, with its own share of the
					// intensity.
					VehicleCollisionHit vehicleCollisionHit = new VehicleCollisionHit();
					vehicleCollisionHit.go = collision.gameObject;
					vehicleCollisionHit.intensity = coefGo0;
					vehicleCollisionHit.collision = collision;
					vehicleCollisionHandler.OnHit(vehicleCollisionHit);
					
					VehicleCollisionHit vehicleCollisionHitCollider = new VehicleCollisionHit();
					vehicleCollisionHitCollider.go = go;
					vehicleCollisionHitCollider.intensity = coefGo1;
					vehicleCollisionHitCollider.collision = collision;
					vehicleCollisionHandlerCollider.OnHit(vehicleCollisionHitCollider);
				}
			}
		}
		
		// A fresh dictionary is used so collisions from the next physics steps start with no known
		// pairs.
		collisions = new Dictionary<string, VehicleCollisionData>();
	}
	
	public void OnCollision(GameObject go, Collision collision){
		
		// Both orders are checked so A hitting B and B hitting A in the same frame count once;
		// instance ids keep apart vehicles that share a name.
		string key = go.GetInstanceID() + "_" + collision.gameObject.GetInstanceID();
		string key2 = collision.gameObject.GetInstanceID() + "_" + go.GetInstanceID();
		
		if(collisions.ContainsKey(key) || collisions.ContainsKey(key2)){
			return;
		}
        
        VehicleCollisionData vehicleCollisionData = new VehicleCollisionData();
        vehicleCollisionData.go = go;
        vehicleCollisionData.collision = collision;
		collisions.Add(key, vehicleCollisionData);
		
	}

}
