/*
 * Flashes a muzzle effect. startMuzzle arms it with a start time, then Update grows it from near
 * zero to ScaleFactor while fading the _TintColor alpha from 1 to 0 over TimeLength seconds,
 * optionally following TransformRef. Awake hides it with zero alpha. Once the fade finishes,
 * Update does nothing until startMuzzle is called again, and the object stays active.
 */
using UnityEngine;
using SBS.Math;

public class Muzzle : MonoBehaviour 
{
    protected float _startTime;
    protected Transform _transformRef;
    
    public float _timeLength = 1.0f;
    public float _scaleFactor = 1.0f; // final scale
    /// <summary>
    /// Starts true, so nothing animates before the first startMuzzle.
    /// </summary>
    protected bool done = true;
    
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

    public Transform TransformRef
    {
       set{_transformRef = value;}
       get{return _transformRef;} 
    }
    
    public void startMuzzle(float now)
    {
        _startTime = now;
        done = false;
    }
    
    protected void SetAlpha(float value)
    {
        Color rgba = gameObject.renderer.material.GetColor("_TintColor");
        rgba.a = value;
        gameObject.renderer.material.SetColor("_TintColor", rgba);
    }
    
    public void Awake()
    {
        SetAlpha(0.0f);
    }
    
    // Update is called once per frame
    public void Update()
    {
        if(done)
            return;
            
        float now = TimeManager.Instance.MasterSource.TotalTime;
        
        // For example, TimeLength 0.2 with 0.05 s elapsed gives 0.25, a scale of 0.25 times
        // ScaleFactor and an alpha of 0.75.
        float tCoef = (now - _startTime) / _timeLength;
        if(tCoef > 1.0f)
          tCoef = 1.0f;
        
        // The last frame still runs the code below, leaving the flash at full scale with zero
        // alpha.
        if(tCoef == 1.0f)
          done = true;
        
        float s = _scaleFactor * tCoef;
        if(s < 0.01f)
            s = 0.01f;
        
        SetAlpha(1.0f - tCoef);
        
        gameObject.transform.localScale = new Vector3(s, s, s);
        
        if(_transformRef != null)
        {
           gameObject.transform.position = _transformRef.position;
        }
    }
}
