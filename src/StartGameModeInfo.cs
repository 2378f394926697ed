/*
 * Bundles a saved game, start mode, difficulty, player name and skin number into one object with
 * no behaviour.
 */
using UnityEngine;

public class StartGameModeInfo
{
	public LoadSaveManager.SavedGame savedGame;
	public StartGameOptions startMode;
	public GameDifficulty difficulty;
	public string playerName;
	public int skinNumber;
}
