/*
 * Asset holding the XP needed at each level, indexed by the current level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "new LevelUpXPSheet", menuName = "LevelUpXPSheet")]
public class sLevelUpXP : ScriptableObject
{
	[Header("Как вычислено - см. в исходнике")]
	[Header("Брать, например, xptolevelup/(level * 20)")]
	[Header("столько дает моб")]
	public List<ulong> xpToLevelUp;

	public int MaxLevel()
	{
		// The last index counts as the max level, e.g. five entries give 4; an empty list gives
		// -1.
		return xpToLevelUp.Count - 1;
	}

	public ulong GetXPToLevelUp(int currentLevel)
	{
		// Levels past the end of the list give 0 rather than throwing.
		if (currentLevel >= xpToLevelUp.Count)
			return 0;
		return xpToLevelUp[currentLevel];
	}
}
