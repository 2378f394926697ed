/*
 * Drives the menu scene through Play command strings such as click, type, select, toggle, drag,
 * key, hold, scene and frames, then checks the shown object text and the game state that results.
 * Each test owns a fresh Play inside a using block, and most end with NoErrors. The new-game,
 * settings and rebinding tests all start at the main menu. They carry their choices into the Game
 * scene with the "scene Game" command, which is how they show that the choices outlive the scene
 * change.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		/// <summary>
		/// Path prefixes that are joined with child names to address controls inside the new-game
		/// menu and the keys settings tab.
		/// </summary>
		const string NewGame = "Canvas/NewGameMenu/";
		const string Keys = "Canvas/Settings/Keys/";

		[Fact]
		public void NewGameStartsTheChosenClassWithARandomName()
		{
			using (Play play = new Play("Menu"))
			{
				// The random name is clicked before the class so the name field is already filled
				// when it is read. It is read before Play so it can be compared with the player
				// created afterwards.
				play.Run("click Canvas/MainMenu/NewGameButton", "click " + NewGame + "RandomNameButton", "click " + NewGame + "RogueButton");
				string name = play.Find<InputField>(NewGame + "NameField").text;
				Assert.Contains("RogueButton image=ButtonPressed", play.Show("Canvas/NewGameMenu"));
				// Two frames run after Play so that the started game's player exists for the
				// checks below.
				play.Run("click " + NewGame + "PlayButton", "frames 2");
				Assert.NotEmpty(name);
				Assert.Equal((name, PlayerClass.rogue), (play.Player.stats.playerName, play.Player.stats.playerClass));
				// A new rogue starts with the Crude Bow equipped, full health of 100, and the
				// class shown in the stats window.
				Assert.Contains("item=\"Crude Bow\"", play.Show("Canvas/Character/SlotsPanel/Slots/WeaponSlot"));
				Assert.Contains("text=\"100 / 100\"", play.Show("Canvas/HealthBar"));
				Assert.Contains("Class text=\"Rogue\"", play.Show("Canvas/PlayerStats"));
				play.NoErrors();
			}
		}

		[Fact]
		public void PlayIsOffWhileTheNameIsTakenOrEmpty()
		{
			using (Play play = new Play("Menu"))
			{
				// A folder of this name under SavesPath is what makes the name count as taken.
				Directory.CreateDirectory(Path.Combine(play.SavesPath, "Taken"));
				play.Run("click Canvas/MainMenu/NewGameButton", "type " + NewGame + "NameField Bob");
				// A free name leaves Play enabled: the trailing newline means no (off) marker
				// follows the button.
				Assert.Contains("PlayButton button\n", play.Show("Canvas/NewGameMenu"));
				string shown = play.Run("type " + NewGame + "NameField Taken", "show Canvas/NewGameMenu");
				Assert.Contains("ErrorText text=\"Name already exists\"", shown);
				Assert.Contains("PlayButton button(off)", shown);
				// An empty name clears the error text but keeps Play off, so the click starts no
				// game and Player stays null.
				shown = play.Run("type " + NewGame + "NameField ", "click " + NewGame + "PlayButton", "show Canvas/NewGameMenu");
				Assert.DoesNotContain("ErrorText", shown);
				Assert.Contains("PlayButton button(off)", shown);
				Assert.Null(play.Player);
			}
		}

		[Fact]
		public void SettingsApplyScreenQualityAndVolumes()
		{
			using (Play play = new Play("Menu"))
			{
				string shown = play.Run("click Canvas/MainMenu/SettingsButton", "show Canvas/Settings");
				// On opening, the resolution list holds three options with 1600x900 at index 1.
				// Only the System tab is shown, not the Sounds one.
				Assert.Contains("System/Resolution option=1:\"1600x900\" of 3", shown);
				Assert.DoesNotContain("Volume", shown);
				play.Run("select Canvas/Settings/System/Resolution 0", "toggle Canvas/Settings/System/FullScreen", "select Canvas/Settings/System/Quality 0");
				// Option 0 is 1280x720 and the toggle turns full screen on. Screen size, full
				// screen and quality level 0 take effect at once, with no confirm step.
				Assert.Equal((1280, 720, true, 0), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel()));
				// These drag positions move the sliders to -60 and -20, and the mixers' volume
				// parameters receive exactly those values.
				shown = play.Run("click Canvas/Settings/SoundsTab", "drag Canvas/Settings/Sounds/SoundsVolume 765 480",
					"drag Canvas/Settings/Sounds/MusicVolume 915 400", "show Canvas/Settings");
				Assert.Contains("Sounds/SoundsVolume value=-60", shown);
				Assert.DoesNotContain("Resolution", shown);
				SettingsWindowScript settings = play.Find<SettingsWindowScript>("Canvas/Settings");
				settings.soundsMixer.GetFloat("volume", out float sounds);
				settings.musicMixer.GetFloat("volume", out float music);
				Assert.Equal((-60f, -20f), (sounds, music));
				// Closing and reopening shows the controls rebuilt from the applied values, not
				// from the defaults.
				shown = play.Run("click Canvas/Settings/CloseButton", "click Canvas/MainMenu/SettingsButton", "show Canvas/Settings");
				Assert.Contains("System/Resolution option=0:\"1280x720\"", shown);
				Assert.Contains("FullScreen on", shown);
				Assert.Equal((1280, true), (Screen.width, Screen.fullScreen));
				// The sounds volume carries over into the Game scene's own settings window.
				play.Run("scene Game");
				play.Find<SettingsWindowScript>("Canvas/Settings").soundsMixer.GetFloat("volume", out sounds);
				Assert.Equal(-60f, sounds);
				play.NoErrors();
			}
		}

		[Fact]
		public void AHealKeyReboundInTheKeysSettingsHealsAndTheDisplayShowsIt()
		{
			using (Play play = new Play("Menu"))
			{
				// Clicking a key button waits for the next key press, and that key becomes the new
				// binding.
				play.Run("click Canvas/MainMenu/SettingsButton", "click Canvas/Settings/KeysTab", "click " + Keys + "HealKey", "key H");
				Assert.Contains("text=\"H\"", play.Show(Keys + "HealKey"));
				// Holding S for 20 frames in the Game scene leaves the player with exactly one
				// health potion, as checked below.
				play.Run("scene Game", "hold S 20");
				Assert.Equal(1, play.Player.stats.healthPotionsCount);
				play.Player.Hurt(60, false, 0);
				// Q, the old heal binding, now leaves health at 70. H then heals by 52 and spends
				// the potion, and the potion display shows the new key label.
				play.Run("key Q");
				Assert.Equal(70, play.Player.stats.health);
				play.Run("key H");
				Assert.Equal(70 + 52, play.Player.stats.health);
				string shown = play.Show("Canvas/HealthPotions");
				Assert.Contains("CountText text=\"0\"", shown);
				Assert.Contains("ButtonText text=\"H\"", shown);
				play.NoErrors();
			}
		}

		[Fact]
		public void RebindingRefusesUsedKeysAndEscapeCancelsAndDefaultsRestore()
		{
			using (Play play = new Play("Menu"))
			{
				// W and Q are already bound, so each press is refused with a Wrong sound. The heal
				// button keeps waiting and shows "...", while the other key buttons are disabled.
				play.Run("click Canvas/MainMenu/SettingsButton", "click Canvas/Settings/KeysTab", "click " + Keys + "HealKey", "key W", "key Q");
				Assert.Contains("played=Wrong,Wrong", play.Show("WindowsManager"));
				string shown = play.Show("Canvas/Settings/Keys");
				Assert.Contains("HealKey image=ButtonPressed button(off)\n    Text text=\"...\"", shown);
				Assert.Contains("ForwardKey image=Button button(off)", shown);
				// Escape cancels the wait, so the following T is not bound and heal stays on Q.
				play.Run("key Escape", "key T");
				Assert.Equal(KeyCode.Q, DataHolder.keys.healKey);
				Assert.Contains("HealKey image=Button button\n    Text text=\"Q\"", play.Show("Canvas/Settings/Keys"));
				play.Run("click " + Keys + "ForwardKey", "key T");
				Assert.Equal(KeyCode.T, DataHolder.keys.forwardKey);
				// Defaults resets every binding, which puts forward back on W.
				play.Run("click " + Keys + "Defaults");
				Assert.Equal(KeyCode.W, DataHolder.keys.forwardKey);
				Assert.Contains("text=\"W\"", play.Show(Keys + "ForwardKey"));
				play.NoErrors();
			}
		}

		[Fact]
		public void ADestroyDialogPausesTheGameUntilAnswered()
		{
			using (Play play = new Play("Game"))
			{
				const string item = "click Canvas/Inventory/SlotsPanel/Slots/Slot0/#1 middle";
				play.Run("key F5", "key I", item, "hold D 10");
				Assert.Contains("DialogText text=\"Destroy item?\"", play.Show("Canvas/Dialog"));
				// While the dialog is open timeScale is 0, so the player stays at x -12. No
				// resumes time and keeps the item; Yes removes it, and movement works again.
				Assert.Equal((0f, -12f), (Time.timeScale, play.Player.transform.position.x));
				play.Run("click Canvas/Dialog/NoButton");
				Assert.Equal(1f, Time.timeScale);
				Assert.Contains("item=", play.Show("Canvas/Inventory/SlotsPanel/Slots/Slot0"));
				play.Run(item, "click Canvas/Dialog/YesButton", "hold D 10");
				Assert.DoesNotContain("item=", play.Show("Canvas/Inventory/SlotsPanel/Slots/Slot0"));
				Assert.True(play.Player.transform.position.x > -12f);
				play.NoErrors();
			}
		}
	}
}
