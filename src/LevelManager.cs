using UnityEngine;

/// <summary>
/// Level progress, read from the star prefs: key = level index (from 0), hard mode 2000 + index. A
/// level is cleared once it has a star.
/// </summary>
public class LevelManager : ToolSingleton<LevelManager>
{
	/// <summary>
	/// Normal levels cleared, counted from level 0 up to the first with no star.
	/// </summary>
	public int GetNormalAcLevel()
	{
		int count = 0;
		while (PlayerPrefs.GetInt(count.ToString(), 0) > 0)
		{
			count++;
		}
		return count;
	}

	/// <summary>
	/// Index of the highest unlocked level: the one after the last cleared.
	/// </summary>
	public int maxLevelID
	{
		get { return GetNormalAcLevel(); }
	}

	/// <summary>
	/// The highest level index that can hold stars.
	/// </summary>
	public int GetMaxLevel()
	{
		return maxLevelID;
	}
}
