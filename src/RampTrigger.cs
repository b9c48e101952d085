/*
 * When a collider whose object name starts with "truck" enters, it is sent HitRamp, and a missing
 * receiver is ignored.
 */
using UnityEngine;

public class RampTrigger : MonoBehaviour
{
    protected bool _aiEnabled;

	void OnTriggerEnter(Collider collision)
    {
        bool isTruck = collision.gameObject.name.StartsWith("truck");
        
        if (isTruck)
        {
            collision.gameObject.SendMessage("HitRamp", SendMessageOptions.DontRequireReceiver);
        }
    }
}
