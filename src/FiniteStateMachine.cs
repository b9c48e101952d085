using UnityEngine;

/// <summary>
/// A MonoBehaviour running a state machine keyed by int. Setting State exits the old state and enters
/// the new one at once; the current state's exec runs every frame from Update, or from LateUpdate when
/// manualUpdate is set (after the vehicles moved). Times are TimeManager's master clock.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
	public class FSMObject : DALTETEC.Core.FSM.Object<FSMObject, int>
	{
	}

	/// <summary>What State reads before any state was set.</summary>
	public const int NoState = int.MinValue;

	// Made here, not in Awake: subclasses declare their own Awake.
	protected FSMObject fsmObject = new FSMObject();

	/// <summary>When true, the current state's exec runs from LateUpdate instead of Update.</summary>
	public bool manualUpdate = false;

	public int State
	{
		get { return fsmObject.HasState ? fsmObject.State : NoState; }
		set { fsmObject.SetState(value, CurrentTime()); }
	}

	protected static float CurrentTime()
	{
		return null == TimeManager.Instance ? Time.time : TimeManager.Instance.MasterSource.TotalTime;
	}

	void Update()
	{
		if (!manualUpdate)
			fsmObject.Update(CurrentTime());
	}

	void LateUpdate()
	{
		if (manualUpdate)
			fsmObject.Update(CurrentTime());
	}
}
