/*
 * Each frame scrolls _MainTex on up to two materials, one along U and one along V, by speed times
 * master delta time, skipping a material left null.
 */
using UnityEngine;

public class OTR_SpecialWeaponWaveTextureShifting : MonoBehaviour
{
	public Material uShiftingMaterial;
	public Material vShiftingMaterial;
	
	public float uShiftingSpeed = 1;
	public float vShiftingSpeed = 1;
	
	private void Update()
	{
		if (uShiftingMaterial != null)
		{
			ApplyTextureShifting(uShiftingMaterial, uShiftingSpeed, 0);	
		}
		
		if (vShiftingMaterial != null)
		{
			ApplyTextureShifting(vShiftingMaterial, 0, vShiftingSpeed);
		}
	}	
	
	private void ApplyTextureShifting(Material material, float uSpeed, float vSpeed)
	{
		float uDelta = uSpeed * TimeManager.Instance.MasterSource.DeltaTime;
		float vDelta = vSpeed * TimeManager.Instance.MasterSource.DeltaTime;
		
		Vector2 currentOffset = new Vector2(uDelta, vDelta);
		// Example: speed 1 at delta 0.02 moves the offset 0.02 per frame, a whole texture width
		// per second; the axis with zero speed is re-set from its current value through Frac.
		currentOffset.x = DALTETEC.Math.DALTETECMath.Frac(material.GetTextureOffset("_MainTex").x + currentOffset.x);
		currentOffset.y = DALTETEC.Math.DALTETECMath.Frac(material.GetTextureOffset("_MainTex").y + currentOffset.y);
		material.SetTextureOffset("_MainTex", currentOffset);
	}
}
