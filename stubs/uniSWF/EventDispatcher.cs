// Stands in for the uniSWF Flash player plug-in: listeners by event type.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace pumpkin.events
{
	/// <summary>
	/// Keeps listeners per event type; adding the same listener twice keeps one (as Flash does).
	/// </summary>
	public class EventDispatcher
	{
		protected Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

		public void addEventListener(string type, Action<CEvent> handler)
		{
			List<Action<CEvent>> list;
			if (!listeners.TryGetValue(type, out list))
			{
				list = new List<Action<CEvent>>();
				listeners[type] = list;
			}
			if (!list.Contains(handler))
			{
				list.Add(handler);
			}
		}

		public void removeEventListener(string type, Action<CEvent> handler)
		{
			List<Action<CEvent>> list;
			if (listeners.TryGetValue(type, out list))
			{
				list.Remove(handler);
			}
		}

		public void removeAllEventListeners(string type)
		{
			listeners.Remove(type);
		}

		public bool hasEventListener(string type)
		{
			List<Action<CEvent>> list;
			return listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		/// <summary>
		/// Runs every listener of the event's type with target and currentTarget set to this object.
		/// </summary>
		public void dispatchEvent(CEvent evt)
		{
			List<Action<CEvent>> list;
			if (!listeners.TryGetValue(evt.type, out list))
			{
				return;
			}
			evt.target = this;
			evt.currentTarget = this;
			foreach (Action<CEvent> handler in list.ToArray())
			{
				Call(handler, evt);
			}
		}

		/// <summary>
		/// Runs a handler; an exception is logged and the player goes on.
		/// </summary>
		public static void Call(Action<CEvent> handler, CEvent evt)
		{
			try
			{
				handler(evt);
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + " in " + evt.type + " handler: " + e.Message + "\n" + e.StackTrace);
			}
		}
	}
}
