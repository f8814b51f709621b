using UnityEngine;

// Progress of the player, read from PlayerPrefs ("Level{i}Done" holds the stars of level i+1)
public class SaveManager
{
	#region Public constants
	
	// Bounces allowed for 3 and 2 stars, the same for every level
	public const int threeStarsBounces = 20;
	public const int twoStarsBounces = 40;
	
	#endregion
	
	#region Private variables
	
	private static SaveManager mInstance;
	
	#endregion
	
	#region Public properties
	
	public static SaveManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new SaveManager();
			}
			
			return mInstance;
		}
	}
	
	// Levels 1 to 5 done
	public bool IsFirstPartUnlocked
	{
		get
		{
			return AreLevelsDone(5);
		}
	}
	
	// Levels 1 to 59 done
	public bool IsLastLevelUnlocked
	{
		get
		{
			return AreLevelsDone(59);
		}
	}
	
	#endregion
	
	#region Public methods
	
	// Stars (1 to 3) for a level finished with this number of bounces
	public int GetStar(int levelIndex, int bounces)
	{
		if (bounces <= threeStarsBounces)
		{
			return 3;
		}
		else if (bounces <= twoStarsBounces)
		{
			return 2;
		}
		
		return 1;
	}
	
	#endregion
	
	#region Private methods
	
	private bool AreLevelsDone(int levelCount)
	{
		for (int i = 0; i < levelCount; ++i)
		{
			if (PlayerPrefs.GetInt("Level" + i + "Done") <= 0)
			{
				return false;
			}
		}
		
		return true;
	}
	
	#endregion
}
