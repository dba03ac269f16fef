// Stand-in for the Partytrack ad-measurement SDK: it records the start and the events, and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public static class Partytrack
{
	public static int appId;
	public static string appKey;
	public static readonly List<int> events = new List<int>();

	public static void start(int appId, string appKey)
	{
		Partytrack.appId = appId;
		Partytrack.appKey = appKey;
		Debug.Log("Partytrack.start " + appId);
	}

	public static void sendEvent(int eventId)
	{
		events.Add(eventId);
		Debug.Log("Partytrack.sendEvent " + eventId);
	}
}
