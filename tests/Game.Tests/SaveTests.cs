/*
 * Checks that saving writes one folder per player name under SavesPath, and that the shared stash
 * saves and loads its items and gold on its own. It also checks that the load menu lists, starts
 * and deletes saves. Items turns a slot window into one text line per filled slot, so a whole
 * inventory or equipment set can be compared before saving and after loading. The tests save with
 * SaveButton, leave through "scene Menu", and start again from the load list, running two frames
 * before checking the player.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class SaveTests
	{
		const string Inventory = "Canvas/Inventory/SlotsPanel/Slots";
		const string Equipment = "Canvas/Character/SlotsPanel/Slots";
		const string SharedStash = "Canvas/SharedStash/SlotsPanel/Slots";
		const string SavedGames = "Canvas/LoadGameMenu/SavedGames";

		/// <summary>
		/// Each line reads "index name quality sprite count stat=value,..." and empty slots are
		/// skipped. Keeping the index means an item that lands in a different slot no longer
		/// matches.
		/// </summary>
		static string Items(Play play, string slots)
		{
			return string.Join("\n", play.Find<SlotsScript>(slots).slots.Select((slot, i) => (slot.GetSlotItem(), i)).Where(s => s.Item1 != null)
				.Select(s => s.i + " " + s.Item1.itemName + " " + s.Item1.itemQuality + " " + s.Item1.itemImage.sprite.name + " " + s.Item1.count + " " +
					string.Join(",", s.Item1.stats.Select(m => m.statType + "=" + m.value))));
		}

		[Fact]
		public void SaveWritesThePlayersFolderAndTheSharedStashKeepsItsGold()
		{
			using (Play play = new Play("Game"))
			{
				play.Run("key F5", "click Canvas/SaveButton");
				string folder = Path.Combine(play.SavesPath, "Player");
				// The folder holds exactly these four files, compared after sorting by name.
				Assert.Equal(new[] { "Equipment.save", "Inventory.save", "Player.save", "Stash.save" },
					Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f));
				Assert.Contains(play.Player.equipmentSlots.GetAllItems()[0].itemName, File.ReadAllText(Path.Combine(folder, "Equipment.save")));
				string item = play.Find<SlotsScript>(Inventory).slots[0].GetSlotItem().itemName;
				Assert.Contains(item, File.ReadAllText(Path.Combine(folder, "Inventory.save")));

				// One inventory item goes to stash slot 3 and the gold is set to 250 before the
				// stash save. Both are then undone, so the load has to bring them back from disk.
				play.Run("click Canvas/SharedStashButton", "key I", "drag " + Inventory + "/Slot0/#1 " + SharedStash + "/Slot3");
				DataHolder.SharedStashGold = 250;
				play.Run("click Canvas/SharedStash/SaveButton", "drag " + SharedStash + "/Slot3/#1 " + Inventory + "/Slot0");
				DataHolder.SharedStashGold = 0;
				play.Run("click Canvas/SharedStash/LoadButton");
				Assert.StartsWith("3 " + item, Items(play, SharedStash));
				Assert.Contains("GoldText text=\"250\"", play.Show("Canvas/SharedStash"));
				Assert.Equal(250UL, DataHolder.SharedStashGold);
				play.NoErrors();
			}
		}

		[Fact]
		public void LoadGameListsTheSaveStartsItAndDeletesIt()
		{
			using (Play play = new Play("Menu"))
			{
				play.NewGame("Ann", "Wizard");
				play.Run("key F5", "click Canvas/SaveButton");
				string items = Items(play, Inventory);
				string shown = play.Run("scene Menu", "click Canvas/MainMenu/LoadGameButton", "show Canvas/LoadGameMenu");
				// The entry shows the name in orange, then level and class, then the skin image.
				// Play stays off until an entry is clicked.
				Assert.Contains("\\n<color=orange>Ann</color>\\nLevel 1 Wizard\"\n    Image image=Skin0", shown);
				Assert.Contains("PlayButton button(off)", shown);
				Assert.Contains("PlayButton button\n", play.Run("click " + SavedGames + "/#0", "show Canvas/LoadGameMenu"));
				play.Run("click Canvas/LoadGameMenu/PlayButton", "frames 2");
				Assert.Equal(("Ann", PlayerClass.wizard), (play.Player.stats.playerName, play.Player.stats.playerClass));
				Assert.Equal(items, Items(play, Inventory));

				// Delete asks for confirmation. No leaves the folder in place; Yes removes it and
				// empties the list.
				play.Run("scene Menu", "click Canvas/MainMenu/LoadGameButton", "click " + SavedGames + "/#0", "click Canvas/LoadGameMenu/DeleteButton");
				Assert.Contains("DialogText text=\"Delete Ann?\"", play.Show("Canvas/Dialog"));
				string ann = Path.Combine(play.SavesPath, "Ann");
				play.Run("click Canvas/Dialog/NoButton");
				Assert.True(Directory.Exists(ann));
				play.Run("click Canvas/LoadGameMenu/DeleteButton", "click Canvas/Dialog/YesButton");
				Assert.False(Directory.Exists(ann));
				Assert.DoesNotContain("SavedGameButton", play.Show("Canvas/LoadGameMenu"));
				play.NoErrors();
			}
		}

		[Fact]
		public void SaveThenLoadThroughTheMenuRestoresItemsAndPlayer()
		{
			// With seed 3 the bag loot is fixed. The item dragged from slot 1 to slot 6 is checked
			// to be magic, rare or epic, so an item with stats is compared at a changed slot.
			using (Play play = new Play("Menu", 3))
			{
				play.NewGame("Ann", "Rogue");
				play.Run("key E", "click Canvas/BagWindow(Clone)/TakeAllButton", "key F1", "key I", "drag " + Inventory + "/Slot1/#1 " + Inventory + "/Slot6");
				// Level and xp are set directly so the test can see that they come back from the
				// save.
				play.Player.stats.level = 4;
				play.Player.stats.xp = 123;
				string inventory = Items(play, Inventory), equipment = Items(play, Equipment);
				// Two clicks on the same entry start the game without using the Play button.
				play.Run("click Canvas/SaveButton", "scene Menu", "click Canvas/MainMenu/LoadGameButton", "click " + SavedGames + "/#0", "click " + SavedGames + "/#0", "frames 2");
				Assert.Matches("(?m)^6 .* (magic|rare|epic) ", inventory);
				Assert.Equal(inventory, Items(play, Inventory));
				Assert.Equal(equipment, Items(play, Equipment));
				PlayerStats stats = play.Player.stats;
				Assert.Equal(("Ann", PlayerClass.rogue, 1000UL, 4, 123UL), (stats.playerName, stats.playerClass, stats.gold, stats.level, stats.xp));
				play.NoErrors();
			}
		}

		[Fact]
		public void SavedGamesAreListedNewestFirst()
		{
			using (Play play = new Play("Game"))
			{
				string[] names = { "Ann", "Bob", "Cid" };
				// Write times are set after each save so that the list order depends only on them.
				// The dates 2021 Ann, 2020 Cid and 2019 Bob give the order Ann, Cid, Bob, so entry
				// #2 is Bob.
				int[] years = { 2021, 2019, 2020 };
				for (int i = 0; i < names.Length; i++)
				{
					play.Player.stats.playerName = names[i];
					play.Run("click Canvas/SaveButton");
					File.SetLastWriteTime(Path.Combine(play.SavesPath, names[i], "Player.save"), new DateTime(years[i], 5, 6));
				}
				string shown = play.Run("scene Menu", "click Canvas/MainMenu/LoadGameButton", "show " + SavedGames);
				int ann = shown.IndexOf(">Ann<"), bob = shown.IndexOf(">Bob<"), cid = shown.IndexOf(">Cid<");
				Assert.True(ann >= 0 && ann < cid && cid < bob, shown);
				// Bob's date appears after Cid's position in the text, which shows that dates are
				// displayed in the entries.
				Assert.Contains("2019", shown.Substring(cid));
				play.Run("click " + SavedGames + "/#2", "click Canvas/LoadGameMenu/PlayButton", "frames 2");
				Assert.Equal("Bob", play.Player.stats.playerName);
				play.NoErrors();
			}
		}
	}
}
