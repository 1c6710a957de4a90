/*
 * Builds a static table of level rewards once, in the static constructor, and works out level-up
 * rewards with formulas. GetLevelReward reaches the table with an offset of two and falls back to
 * a default outside it, while GetLevelInfo indexes it directly.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelReward
{
	public int expGain;
	public int cashReward;

	public LevelReward(int exp, int cash)
	{
		expGain = exp;
		cashReward = cash;
	}
}

public class LevelUpReward
{
	public int cashReward;
	public int goldReward;
	public int rubyReward;
}

public class LevelInfo
{
	public string name;
	public int index;
	public LevelReward levelReward;
}

public class Rewards
{
	static List<LevelInfo> levelInfos = new List<LevelInfo>();
	static LevelReward defaultReward = new LevelReward(5, 100);
	static LevelUpReward baseLevelUpReward = new LevelUpReward();

	static Rewards()
	{
		LevelInfo li = new LevelInfo();
		li = new LevelInfo();
		li.name = "Outpost: Tutorial";
		// No lookup here reads the index field; entries are found by their position in the list.
		li.index = 23;
		li.levelReward = new LevelReward(500, 500);
		levelInfos.Add(li);

		li = new LevelInfo();
		li.name = "Outpost: Defence";
		li.index = 15;
		li.levelReward = new LevelReward(25, 50);
		levelInfos.Add(li);

		li = new LevelInfo();
		li.name = "Outpost: Night";
		li.index = 24;
		li.levelReward = new LevelReward(500, 500);
		levelInfos.Add(li);

		li = new LevelInfo();
		li.name = "Forest: Defence";
		li.index = 5;
		li.levelReward = new LevelReward(5, 50);
		levelInfos.Add(li);

		li = new LevelInfo();
		li.name = "Pure Fury Chopper";
		li.index = 26;
		li.levelReward = new LevelReward(50, 50);
		levelInfos.Add(li);

		li = new LevelInfo();
		li.name = "Gunship";
		li.index = 21;
		li.levelReward = new LevelReward(500, 500);
		levelInfos.Add(li);

		// The base level-up reward is 160 cash and 1 ruby; gold stays 0.
		baseLevelUpReward.cashReward = 60 + 100;
		baseLevelUpReward.rubyReward = 1;
	}

    public static LevelInfo GetLevelInfo(int levelNum)
    {
        // There is no offset or range check, so a position outside 0 to 5 throws
        // ArgumentOutOfRangeException.
        return levelInfos[levelNum];
    }

	public static LevelReward GetLevelReward(int levelNum)
	{
		// Level numbers 2 to 7 map to list positions 0 to 5. For example, level 5 returns Forest:
		// Defence with 5 exp and 50 cash, while level 1 or 8 gets the default.
		if (levelNum - 2 < 0 || levelNum - 2 >= levelInfos.Count)
		{
			Debug.Log("Default reward used, shouldn't happen!");
			return defaultReward;
		}
		return levelInfos[levelNum - 2].levelReward;
	}

	public static LevelUpReward GetLevelUpReward(int newLevel)
	{
		LevelUpReward lr = new LevelUpReward();
		// For new level 3, cash is 160 + 240 = 400, and rubies are 1 + 0.75 truncated to 1; one
		// more ruby comes every four levels.
		lr.cashReward = (int)(baseLevelUpReward.cashReward + newLevel * 80f);
		lr.rubyReward = (int)(baseLevelUpReward.rubyReward + newLevel * 0.25f);
		return lr;
	}

    public static int GetNumberOfLevels()
    {
        return levelInfos.Count;
    }
}
