/*
 * While a vehicle or traffic car has a non-trigger collider inside this volume, it receives
 * ChangeRoadLineEnabled false; on leaving, it receives true.
 */
using UnityEngine;

public class TrapGateTrigger : MonoBehaviour {
	
	void OnTriggerEnter(Collider other)
	{
		if (other.collider.isTrigger)
			return;
		
		bool isExpectedCollider = other.gameObject.GetComponent<VehiclePhysicsSimple>() != null || other.gameObject.GetComponent<TrafficCar>() != null;
		if (!isExpectedCollider)
			return;
		
		other.SendMessage("ChangeRoadLineEnabled", false);
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.collider.isTrigger)
			return;
		
		bool isExpectedCollider = other.gameObject.GetComponent<VehiclePhysicsSimple>() != null || other.gameObject.GetComponent<TrafficCar>() != null;
		if (!isExpectedCollider)
			return;
		
		other.SendMessage("ChangeRoadLineEnabled", true);
	}
}
