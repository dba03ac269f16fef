/*
 * Relays animation-event method calls (TrailOn, TrailOff, hit, go) to the callback as Event
 * values, and does nothing while callback is unset.
 */
namespace Battle;

using System;
using UnityEngine;

public class ModelMotionCallback : MonoBehaviour
{
	public enum Event
	{
		TrailOn = 10,
		TrailOff = 11,
		Hit = 12,
		Go = 13
	}

	public Action<Event> callback;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void TrailOn()
	{
		Call(Event.TrailOn);
	}

	public void TrailOff()
	{
		Call(Event.TrailOff);
	}

	public void hit()
	{
		Call(Event.Hit);
	}

	public void go()
	{
		Call(Event.Go);
	}

	private void Call(Event tEvent)
	{
		if (callback != null)
		{
			callback(tEvent);
		}
	}
}
