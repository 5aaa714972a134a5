/*
 * Batches ad display events by event type for two seconds, then forwards one of them as an
 * AdDisplayed game event. HandleNewEventData reuses or creates the Waiter for the event's type and
 * starts its coroutine on the given MonoBehaviour only once. When the timer fires, OnWaiterTrigger
 * sends the priority event if set, otherwise the secondary one. It then removes the entry so the
 * next event of that type opens a new window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BRAROTIA.GameEvent;
using System;

namespace BRAROTIA.Ads
{
	public class BRAROTIAMoPubEventWaiter
	{
		public readonly MonoBehaviour monoBehaviour;

		Dictionary<string, Waiter> _pendings;

		public BRAROTIAMoPubEventWaiter (MonoBehaviour monoBehaviour)
		{
			this.monoBehaviour = monoBehaviour; 
			_pendings = new Dictionary<string, Waiter> ();
		}

		public void HandleNewEventData(AdEvent ev)
		{
			Waiter waiter = null; 
			var type = ev.type;
			if (_pendings.ContainsKey (type)) 
			{
				waiter = _pendings [type]; 	
			}
			if (waiter == null) 
			{
				waiter = new Waiter (); 
				_pendings [type] = waiter; 
				waiter.OnTrigger += OnWaiterTrigger;
			}
			// Events from "mopub" only fill the fallback slot.
			if (ev.advertiser == "mopub") 
			{
				waiter.secondary = ev; 
			} else 
			{
				waiter.priority = ev; 
			}
			waiter.StartWaiting (monoBehaviour); 
		}

		void OnWaiterTrigger(Waiter sender)
		{
			var ev = sender.priority ?? sender.secondary; 
			if (ev == null) 
			{
				return; 
			}
			_pendings.Remove (ev.type);
			GameEventSender.Instance().SendEvent(EventType.AdDisplayed, ev.ToJSONString());
		}

		public class Waiter
		{
			public const float Duration = 2; 
			public AdEvent priority;
			public AdEvent secondary; 
			bool hasStartedToWait = false; 
			public Action<Waiter> OnTrigger = delegate { }; 
			
			public void StartWaiting(MonoBehaviour monoBehaviour)
			{
				if (hasStartedToWait) 
				{
					return; 
				}
				hasStartedToWait = true;
				monoBehaviour.StartCoroutine (WaitRoutine ());
			} 

			IEnumerator WaitRoutine()
			{
				yield return new WaitForSeconds (Duration); 
				if (OnTrigger != null) 
				{
					OnTrigger (this);
				}
			}
		}
	}
}
