/*
 * Grows an expanding wave from START_SCALE over maxLifeTime seconds, destroys it when that time is
 * reached, and keeps it on an object set through ObjToFollow. Awake attaches texture scrolling and
 * an alpha fade whose fade time equals the lifetime, so the wave is fully transparent as it is
 * destroyed. Any collider entering its trigger whose object or children hold TrafficCar or
 * PoliceAI is sent SpecialWeaponWaveDamage.
 */
using UnityEngine;

public class OTR_SpecialWeaponWave : MonoBehaviour
{ 
	public static float START_SCALE = 0.01f;
	public static float MAX_Y_SCALE = 1;
	
	
	protected float lifeTime = 0;
	
	protected float maxLifeTime = 1.5f;
	protected float maxExpansionScale = 5;
	protected float expansionSpeed = 1;
	
	protected GameObject objToFollow;
	protected bool followIsEnabled; 
	
	public bool hasTextureShifting = true;
	public bool hasAlphaFading = true;
	
	public GameObject ObjToFollow
	{
		set
		{
			objToFollow = value;
			followIsEnabled = true;
		}
	}
	
	private void Awake()
	{
		// For example, 5 / 1.5 gives about 3.33 a second, so the scale reaches 5 at 1.5 seconds.
		expansionSpeed = maxExpansionScale / maxLifeTime;
		
		// The flags are read only here, so changing them after the object is created has no
		// effect; together they need a renderer with at least three materials.
		if (hasTextureShifting)
			AddTextureShiftingComponent();
		
		if (hasAlphaFading)
			AddAlphaFadingComponent();
	}
	
	private void AddTextureShiftingComponent()
	{
		OTR_SpecialWeaponWaveTextureShifting scriptForShifting = gameObject.AddComponent<OTR_SpecialWeaponWaveTextureShifting>();
		
		scriptForShifting.uShiftingMaterial = gameObject.renderer.materials[1];
		scriptForShifting.uShiftingSpeed = 1;
		
		scriptForShifting.vShiftingMaterial = gameObject.renderer.materials[0];
		scriptForShifting.vShiftingSpeed = 1;
	}
	
	private void AddAlphaFadingComponent()
	{
		OTR_SpecialWeaponAlphaFading scriptForFading = gameObject.AddComponent<OTR_SpecialWeaponAlphaFading>();
		
        scriptForFading.materialsToFade.Add(gameObject.renderer.materials[0]);
        scriptForFading.materialsToFade.Add(gameObject.renderer.materials[1]);
        scriptForFading.materialsToFade.Add(gameObject.renderer.materials[2]);
		
        scriptForFading.FadeOutTime = maxLifeTime;	
    }
	
	private void Update()
	{
		FollowObjIfRequired();
		UpdateLifeTime();
		Expand();
		DieIfLifeTimeElapsed();       
	}
	
	private void FollowObjIfRequired()
	{
		if (ShouldFollow())
			transform.position = objToFollow.transform.position;
	}
	
	private bool ShouldFollow()
	{
		return followIsEnabled && objToFollow != null;
	}
	
	private void UpdateLifeTime()
	{
		lifeTime += TimeManager.Instance.MasterSource.DeltaTime;
	}
	
	private void Expand()
	{
		float xzScale = START_SCALE  + expansionSpeed * lifeTime;
		// Only the height is clamped, at MAX_Y_SCALE.
		float yScale =  Mathf.Clamp(START_SCALE  + expansionSpeed * lifeTime, 0, MAX_Y_SCALE);
		// Example: at 0.3 s the width is 0.01 + 3.33 × 0.3, about 1.01, and the height is capped
		// at 1; at 1.5 s the width reaches about 5.01.
		transform.localScale = new Vector3(xzScale, yScale, xzScale); 
	}
	
	private void DieIfLifeTimeElapsed()
	{
		if (lifeTime >= maxLifeTime)
			Destroy(this.gameObject);
	}
	
	private void OnTriggerEnter(Collider other)
	{
		KillIfOtherIsCar(other);
	}
	
	private void KillIfOtherIsCar(Collider other)
	{
		if (other.gameObject.GetComponentInChildren<TrafficCar>() != null || other.gameObject.GetComponentInChildren<PoliceAI>() != null)
		{
			// OTR_SpecialWeaponResponder answers only while the car's Energy is above 0, so
			// entering again after the car is wrecked does nothing more.
			other.SendMessage("SpecialWeaponWaveDamage");
		}
		
	}
}
