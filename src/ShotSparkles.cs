/*
 * Shooted spawns the effect at a randomly chosen placement, parents it to this object and destroys
 * it after 4 seconds.
 */
using UnityEngine;

public class ShotSparkles : MonoBehaviour
{
    public GameObject[] placements;
    public GameObject effectSource;
    
    private void Shooted()
    {
        // The integer Random.Range excludes its upper bound, so every placement index from 0 to
        // Length-1 can be picked.
        GameObject place = placements[Random.Range(0, placements.Length)];
        
        GameObject go = (GameObject)Instantiate(effectSource, place.transform.position, place.transform.rotation);
        go.transform.parent = transform;
        
        Destroy(go, 4.0f);
    }
}
