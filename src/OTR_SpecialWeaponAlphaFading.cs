/*
 * Lowers the _TintColor alpha of the listed materials linearly with master time, reaching 0 after
 * FadeOutTime seconds, or after 1 second if the setter is never used.
 */
using UnityEngine;
using System.Collections.Generic;

public class OTR_SpecialWeaponAlphaFading : MonoBehaviour
{
	protected float fadeOutTime;
	protected float lifeTime;
	protected float alphaCoeff = 1;
	
	public List<Material> materialsToFade = new List<Material>();
	
	public float FadeOutTime
	{
		set
		{
			fadeOutTime = value;
			alphaCoeff = 1 / fadeOutTime;
		}
	}
	
	void Update() 
	{
		lifeTime += TimeManager.Instance.MasterSource.DeltaTime;
		// Example: FadeOutTime 1.5 gives 0.5 at 0.75 s; the value is not clamped and goes below 0
		// afterwards.
		float alpha = 1 - alphaCoeff * lifeTime;
		
		for (int i = 0; i < materialsToFade.Count; i++)
		{
			Color color = materialsToFade[i].GetColor("_TintColor");
			color.a = alpha;
			materialsToFade[i].SetColor("_TintColor", color);
		}
	}
}
