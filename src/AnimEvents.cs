/*
 * Lets animation events start listed particle systems whose name contains the given text, and
 * switch listed colliders whose name matches exactly.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimEvents : MonoBehaviour {

	public ParticleSystem[] emitters;
	public Collider[] colliders;

	public void PlayEmitter(string name)
	{
		foreach (ParticleSystem part in emitters) {
		if(part.name.Contains(name)) part.Play();	
		}
	}

	public void EnableCollider(string name)
	{
		Debug.Log ("enable" + name);
		foreach (Collider col in colliders) {
			Debug.Log("name to check" + col.name);
			if(col.name == name) {
				Debug.Log ("found");
				// Reactivates the owning GameObject as well, so a collider on an inactive object
				// comes back.
				col.gameObject.active = true;
				col.enabled = true;
				}
		}		
	}

	public void DisableCollider(string name)
	{
		foreach (Collider col in colliders) {
		if(col.name == name) col.enabled = false;	
		}		
	}


}
