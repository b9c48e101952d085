/*
 * Swaps a chassis between its default and burned materials, and after Die ramps the burned
 * material's _Damage value from 0 to 1 over one second of master time.
 */
using UnityEngine;

public class BurnedMat : MonoBehaviour {

	
	public Texture  defaultTexture;
	public Texture burnedTexture;

	public Material defaultMaterial;
	public Material burnedMaterial;

	public Transform chassis;




	protected float diedTimer=-1;

	public void Die()
	{
		diedTimer= TimeManager.Instance.MasterSource.TotalTime;
		chassis.renderer.material = burnedMaterial; 
		
	}

	public void Resurrect()
	{
		diedTimer =-1;
		chassis.renderer.material = defaultMaterial;
	}

	void Update()
	{
		if(diedTimer > 0) 
		{
			float time =TimeManager.Instance.MasterSource.TotalTime; 
			float burnedTime = time - diedTimer;
			// For example, 0.4 s after death the value is 0.4, and from 1 s on it stays at 1.
			if(burnedTime > 1) burnedTime = 1;

			chassis.renderer.material.SetFloat("_Damage" , burnedTime);
		}
	}

}
