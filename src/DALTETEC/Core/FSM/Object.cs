using System.Collections.Generic;
using UnityEngine;

namespace DALTETEC.Core.FSM
{
	/// <summary>
	/// A finite state machine: states keyed by TKey, each with enter, exec and exit functions.
	/// Changing state exits the old one and enters the new one at once.
	/// </summary>
	public class Object<TSelf, TKey> where TSelf : Object<TSelf, TKey>
	{
		public delegate void Function(TSelf self, float time);

		protected class StateFunctions
		{
			public Function onEnter;
			public Function onExec;
			public Function onExit;
		}

		protected Dictionary<TKey, StateFunctions> states = new Dictionary<TKey, StateFunctions>();
		protected StateFunctions current = null;
		protected TKey state;

		/// <summary>The current state's key (meaningful only while HasState).</summary>
		public TKey State { get { return state; } }

		public bool HasState { get { return current != null; } }

		/// <summary>Registers (or replaces) a state.</summary>
		public void AddState(TKey key, Function enter, Function exec, Function exit)
		{
			StateFunctions functions = new StateFunctions();
			functions.onEnter = enter;
			functions.onExec = exec;
			functions.onExit = exit;
			states[key] = functions;
		}

		/// <summary>
		/// Exits the current state and enters the one of key. An unregistered key is logged as an error
		/// and the current state stays.
		/// </summary>
		public void SetState(TKey key, float time)
		{
			StateFunctions next;
			if (!states.TryGetValue(key, out next))
			{
				Debug.LogError("FSM: state " + key + " is not registered");
				return;
			}
			StateFunctions old = current;
			current = null;
			if (old != null && old.onExit != null)
				old.onExit((TSelf)this, time);
			state = key;
			current = next;
			if (next.onEnter != null)
				next.onEnter((TSelf)this, time);
		}

		/// <summary>Runs the current state's exec.</summary>
		public void Update(float time)
		{
			if (current != null && current.onExec != null)
				current.onExec((TSelf)this, time);
		}
	}
}
