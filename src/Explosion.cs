/*
 * Grows and fades an explosion mesh over TimeLength seconds and then deactivates it. startExpl
 * records the start time and, when ExplParticlesActive is set, spawns one particle system at each
 * child with a random yaw. Start calls it with the master clock, so the properties must be set
 * before Start runs to affect the spawn. Each Update scales the object from near zero up to
 * ScaleFactor, lowers the _TintColor alpha from 0.5 to 0, and can follow TransformRef.
 */
using UnityEngine;
using SBS.Math;

public class Explosion : MonoBehaviour 
{
    public ParticleSystem particleSource;
    
    protected float _startTime;
    protected bool _explParticlesActive = false;
    protected Transform _transformRef;
    
    protected float _timeLength = 1.0f;
    protected float _scaleFactor = 1.0f; // final scale
    
    public float TimeLength
    {
       set{_timeLength = value;}
       get{return _timeLength;}   
    }
    
    public float ScaleFactor
    {
       set{_scaleFactor = value;}
       get{return _scaleFactor;} 
    }

    public bool ExplParticlesActive
    {
       set{_explParticlesActive = value;}
       get{return _explParticlesActive;} 
    }

    public Transform TransformRef
    {
       set{_transformRef = value;}
       get{return _transformRef;} 
    }

    public void startExpl(float now)
    {
        _startTime = now;
        
        if(_explParticlesActive)
        {
            for(int i = 0; i < gameObject.transform.childCount; ++i)
            {
                Transform child = gameObject.transform.GetChild(i);
            
                // Adds a random 0 to 180 degree turn about the up axis to each child's rotation,
                // so the bursts are not all lined up.
                Quaternion childRot = child.rotation * Quaternion.AngleAxis(Random.Range(0.0f, 180.0f), SBSVector3.up);
        
                Instantiate(particleSource, child.position, childRot);
            }
        }
    }
    
    void Start()
    {
        startExpl(TimeManager.Instance.MasterSource.TotalTime);
    }
    
    protected void SetAlpha(float value)
    {
        Color rgba = gameObject.renderer.material.GetColor("_TintColor");
        rgba.a = value;
		gameObject.renderer.material.SetColor("_TintColor", rgba);
    }
    
    // Update is called once per frame
    public void Update()
    {
        float now = TimeManager.Instance.MasterSource.TotalTime;
        
        // Progress runs from 0 to 1. For example, TimeLength 2 with 0.5 s elapsed gives 0.25, a
        // scale of 0.25 times ScaleFactor and an alpha of 0.375.
        float tCoef = (now - _startTime) / _timeLength;
        if(tCoef > 1.0f)
          tCoef = 1.0f;
        
        bool done = false;
        if(tCoef == 1.0f)
          done = true;
        
        float s = _scaleFactor * tCoef;
        // The floor keeps the scale from reaching zero on the first frame.
        if(s < 0.01f)
            s = 0.01f;
        
        SetAlpha(0.5f * (1.0f - tCoef));
        
        gameObject.transform.localScale = new Vector3(s, s, s);
        
        if(_transformRef != null)
        {
           gameObject.transform.position = _transformRef.position;
        }
        
        // The final frame still applies full scale and zero alpha before the object is
        // deactivated.
        if(done)
            gameObject.active = false;
    }
}
