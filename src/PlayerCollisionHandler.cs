/*
 * Handles damaging hits on the player's vehicle. OnHitWithDamage classifies the other object as
 * police (PoliceAI), traffic (TrafficCar) or anything else, and boosts intensity and shoves the
 * car on head-on traffic hits. It applies damage through Health unless the same category was hit
 * within a short cooldown, spawns debris, and forwards the raw Collision as OnCollision.
 * FixedUpdate stores the rigidbody velocity each physics step for PrevVel. Die notifies the
 * GameManagers object, tumbles the car and spawns an explosion.
 */
using System;
using UnityEngine;

public class PlayerCollisionHandler : MonoBehaviour {
    public ParticleSystem debrisSrc;
    public GameObject explSource;
    public Vector3 PrevVel {
        get {
            return prevVel;
        }
        set {
            prevVel = value;
        }
    }

    protected Health healthRef;
    protected VehiclePhysics vehiclePhysics;
    protected Vector3 prevVel;
    /// <summary>
    /// Master-clock times of the last hit in each category; -1 lets an early first hit through.
    /// </summary>
    protected float lastTrafficHitTimer = -1.0f;
    protected float lastPoliceHitTimer = -1.0f;
    protected float lastWallHitTimer = -1.0f;

    void Start() {
        healthRef = gameObject.GetComponent<Health>();
        vehiclePhysics = gameObject.GetComponent<VehiclePhysics>();
        prevVel = new Vector3();
    }

    void OnHitWithDamage(VehicleCollisionsManager.VehicleCollisionHit vehicleCollisionHit) {
        float timeMaster = TimeManager.Instance.MasterSource.TotalTime;
        PoliceAI policeSc = vehicleCollisionHit.go.GetComponent<PoliceAI>();
        TrafficCar trafficCarSc = vehicleCollisionHit.go.GetComponent<TrafficCar>();
        bool otherNPC = (policeSc != null);
        bool traffHit = (trafficCarSc != null);
        if (traffHit) {
            bool forwardCollideTraffic = false;
            // A negative dot product of the two forward vectors means the cars face more than 90
            // degrees apart, which counts as head-on.
            if (Vector3.Dot(transform.forward, trafficCarSc.gameObject.transform.forward) < 0.0f) {
                forwardCollideTraffic = true;
            }
            if (forwardCollideTraffic) {
                var multImpulse = 1.4f;
                // Names starting TrafficCar0, 5 or 6 get six times the intensity and a 2x shove;
                // other traffic gets four times and 1.4x. An intensity of 10 becomes 60 or 40.
                if(trafficCarSc.gameObject.name.StartsWith("TrafficCar0") || trafficCarSc.gameObject.name.StartsWith("TrafficCar5") || trafficCarSc.gameObject.name.StartsWith("TrafficCar6")) {
                    vehicleCollisionHit.intensity = vehicleCollisionHit.intensity * 6;
                    Debug.Log("1 FRONTALLLLLLLLL "+vehicleCollisionHit.intensity);
                    multImpulse = 2f;
                }else{
                    vehicleCollisionHit.intensity = vehicleCollisionHit.intensity * 4;
                    Debug.Log("2 FRONTALLLLLLLLL "+vehicleCollisionHit.intensity);
                }
                
                // The shove is horizontal, pointing from the other car to the player, with force
                // equal to relative speed times the multiplier. For example, speed 20 with
                // multiplier 2 gives 40.
                Vector3 protoImpulseDir = transform.position - vehicleCollisionHit.go.transform.position;
                protoImpulseDir.y = 0.0f;
                protoImpulseDir.Normalize();
                Vector3 velocity = vehicleCollisionHit.collision.relativeVelocity;
                vehiclePhysics.rigidbody.AddForce(velocity.magnitude * protoImpulseDir * multImpulse, ForceMode.Force);
                // Yaw spin is zeroed before the torque, so the new spin replaces the existing yaw
                // rate. The sign of the rotation quaternion's y component picks the spin
                // direction.
                vehiclePhysics.rigidbody.angularVelocity = new Vector3(vehiclePhysics.rigidbody.angularVelocity.x, 0.0f, vehiclePhysics.rigidbody.angularVelocity.z);
                vehiclePhysics.rigidbody.AddTorque(velocity.magnitude * transform.up * multImpulse * 2.0f * Mathf.Sign(rigidbody.rotation.y), ForceMode.Acceleration);
            }
        }
        // Cooldowns are 0.85 s for walls and other objects and 0.5 s for police and traffic. The
        // timer is restamped even on ignored hits: wall hits at 0, 0.6 and 1.2 s apply only the
        // first. An object with both components uses the police timer.
        var ignoreHit = false;
        if (!otherNPC && !traffHit) {
            if (timeMaster - lastWallHitTimer < 0.85f) {
                ignoreHit = true;
            }
            lastWallHitTimer = timeMaster;
        } else if (otherNPC) {
            if (timeMaster - lastPoliceHitTimer < 0.5f) {
                ignoreHit = true;
            }
            lastPoliceHitTimer = timeMaster;
        } else if (traffHit) {
            if (timeMaster - lastTrafficHitTimer < 0.5f) {
                ignoreHit = true;
            }
            lastTrafficHitTimer = timeMaster;
        }
        // Only positive intensity outside the cooldown deals damage and spawns debris.
        if (vehicleCollisionHit.intensity > 0.0f && !ignoreHit) {
            Debug.Log("Subisco "+vehicleCollisionHit.intensity);
            healthRef.ApplyDamage(vehicleCollisionHit.intensity);
            if (otherNPC) {
                Vector3 protoImpulseDir = transform.position - vehicleCollisionHit.go.transform.position;
                protoImpulseDir.y = 0.0f;
                protoImpulseDir.Normalize();
                Vector3 velocity = vehicleCollisionHit.collision.relativeVelocity;
                var adj = 1.1f;
                // BASE2 police push the player harder, 1.5 instead of 1.1.
                if(policeSc.policeType == PoliceManager.PoliceType.BASE2) {
                    adj = 1.5f;
                }
                vehiclePhysics.rigidbody.AddForce(velocity.magnitude * protoImpulseDir  * adj, ForceMode.Force);
            }
            // Debris spawns at the first contact point, so the collision must carry at least one
            // contact. It is parented to the player and destroyed after 2 seconds.
            ParticleSystem debrisSys = Instantiate(debrisSrc, vehicleCollisionHit.collision.contacts[0].point, Quaternion.identity) as ParticleSystem;
            debrisSys.gameObject.transform.parent = gameObject.transform;
            Destroy(debrisSys.gameObject, 2.0f);
        }
        if (otherNPC) {
            lastPoliceHitTimer = TimeManager.Instance.MasterSource.TotalTime;
        }
        // Sent on every call, whether or not damage applied; OTR_VehicleSounds exposes a matching
        // OnCollision(Collision).
        gameObject.SendMessage("OnCollision", vehicleCollisionHit.collision, SendMessageOptions.DontRequireReceiver);
    }

    void FixedUpdate() {
        prevVel = vehiclePhysics.rigidbody.velocity;
    }

    void Die() {
        Debug.Log("Die");
        GameObject.FindGameObjectWithTag("GameManagers").SendMessage("PlayerDied");
        Vector3 somePoint = new Vector3();
        somePoint.x = UnityEngine.Random.Range(-3.0f, 3.0f);
        somePoint.z = UnityEngine.Random.Range(-4.0f, 4.0f);
        // The impulse is 11 times the mass, so the upward speed change is about 11 regardless of
        // weight. It is applied at a random local offset within ±3 x and ±4 z, which tips the car.
        transform.rigidbody.AddForceAtPosition(Vector3.up * 11.0f * transform.rigidbody.mass, transform.TransformPoint(somePoint), ForceMode.Impulse);
        GameObject explosion = Instantiate(explSource, transform.position, Quaternion.identity) as GameObject;
        explosion.transform.parent = transform;
        explosion.transform.localPosition = Vector3.zero;
        Destroy(explosion, 5.0f);
    }
}
