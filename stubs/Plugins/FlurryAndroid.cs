// Stand-in for the Flurry analytics plug-in: each event is reported to the host instead of being sent.
using UnityEngine;

public static class FlurryAndroid
{
	public static void logEvent(string eventName)
	{
		Engine.Say("analytics: " + eventName);
	}
}
