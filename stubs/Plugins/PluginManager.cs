// Stand-in for the phone plug-in "PluginManager": Tapjoy offers and the paid unlock (a billing and ad service
// that can't be had here). The game is unpaid: IsUnlocked answers false unless a test's own call sets it.
using UnityEngine;

public static class PluginManager
{
	private static bool isUnlocked;

	public static bool IsUnlocked
	{
		get
		{
			return isUnlocked;
		}
	}

	// For tests only: what the store would answer once the full game was bought.
	public static void SetUnlockedForTest(bool unlocked)
	{
		isUnlocked = unlocked;
	}

	public static void TapjoyShowVirtualGoods()
	{
		Engine.Say("Tapjoy: virtual goods offer asked (service not here)");
	}

	public static void TapjoyEnablePaidAppWithActionID(string actionID)
	{
		Engine.Say("Tapjoy: paid app action " + actionID + " registered (service not here)");
	}
}
