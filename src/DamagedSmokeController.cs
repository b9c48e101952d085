/*
 * Plays a smoke effect while the vehicle's health energy is below a threshold and stops it once
 * energy is back at or above the threshold. Start spawns one smoke instance at a local offset,
 * parents it to this object and tilts it by rotX about world X. Update touches the particle system
 * only when the state changes.
 */
using UnityEngine;
using SBS.Math;

public class DamagedSmokeController : MonoBehaviour
{
    public GameObject damagedSmokeSource; 
    public int energyThreshold;
    
    public Vector3 offsetPos;
    public float rotX;
    
    protected GameObject smokeParticleGo;
    protected ParticleSystem smokeParticle;
    protected VehiclePhysics vehiclePhysics;
    /// <summary>
    /// Records whether Play was last called, so Play and Stop each run once per threshold crossing.
    /// </summary>
    protected bool smokeActive;
    
    protected Health health;
    
    // Use this for initialization
    void Start () 
    {
        smokeActive = false;
        
        smokeParticleGo = (GameObject)Instantiate(damagedSmokeSource);
        // offsetPos is in this object's local space.
        smokeParticleGo.transform.position = gameObject.transform.TransformPoint(offsetPos);
        SBSQuaternion q = SBSQuaternion.AngleAxis(rotX, Vector3.right);
        smokeParticleGo.transform.parent = transform;    
        // This sets a world rotation after parenting, so the vehicle's heading at spawn time does
        // not turn the smoke.
        smokeParticleGo.transform.rotation = q;
        smokeParticle = smokeParticleGo.GetComponent<ParticleSystem>();
    
        health = gameObject.GetComponent<Health>();
        vehiclePhysics = gameObject.GetComponent<VehiclePhysics>();
    }
    

    // Update is called once per frame
    void Update() 
    {
        if(!smokeActive)
        {
            if(health.Energy < energyThreshold)
            {
                smokeParticle.Play();
                smokeActive = true;
            }
        }
        else
        {
            if(health.Energy >= energyThreshold)
            {
                smokeParticle.Stop();
                smokeActive = false;
            }
        }
    }
}
