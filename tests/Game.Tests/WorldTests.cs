/*
 * Checks dungeon generation, movement and teleports, loot bags, item naming and the minimap in the
 * Game scene. Steps runs a breadth-first walk over floor tiles. It is shared by the reachability
 * test and by the check that the entrance teleport sits in the farthest room. Words and
 * NamePattern build anchored regular expressions from the item word lists in the Resources text
 * files, so any generated name can be matched against its quality. Several tests loop over seeds
 * to check rules that must hold for any generated dungeon or loot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldTests
	{
		// Steps over floor tiles from the first room's centre; 0 where it is not reached.
		static int[,] Steps(DungeonGen gen)
		{
			// Counts start at 1 in the first room's centre and each neighbour gets one more, so 0
			// marks an unreached cell and the largest value marks the farthest floor.
			DungeonGen.DungeonField floor = gen.realFloor;
			int[,] steps = new int[floor.width, floor.height];
			Queue<Vector2Int> queue = new Queue<Vector2Int>();
			queue.Enqueue(new Vector2Int(gen.realRooms[0].centerX, gen.realRooms[0].centerY));
			steps[queue.Peek().x, queue.Peek().y] = 1;
			while (queue.Count > 0)
			{
				Vector2Int cell = queue.Dequeue();
				// Neighbours are indexed without bounds checks, so this relies on the reached
				// floor never touching the field's edge.
				foreach (Vector2Int next in new[] { cell + new Vector2Int(1, 0), cell + new Vector2Int(-1, 0), cell + new Vector2Int(0, 1), cell + new Vector2Int(0, -1) })
					if (floor.field[next.x, next.y] != 0 && steps[next.x, next.y] == 0)
					{
						steps[next.x, next.y] = steps[cell.x, cell.y] + 1;
						queue.Enqueue(next);
					}
			}
			return steps;
		}

		static string Words(string file)
		{
			// Each line of the named file becomes one alternative in a capturing group; for
			// example, lines A and B give (A|B).
			return "(" + string.Join("|", File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Text", file + ".txt"))) + ")";
		}

		// Every base item name is two words.
		static string NamePattern(string quality)
		{
			// Crap names start with Crappy. Magic names have either a prefix or an "of" affix, and
			// rare names have both. Epic names add a pre-affix word before the affix, and any
			// other quality uses the bare two-word name.
			string item = "[A-Z][a-z]+ [A-Z][a-z]+", prefix = Words("ItemsPrefix"), affix = Words("ItemsAffix");
			switch (quality)
			{
				case "crap": return $"^Crappy {item}$";
				case "magic": return $"^({prefix} {item}|{item} of {affix})$";
				case "rare": return $"^{prefix} {item} of {affix}$";
				case "epic": return $"^{prefix} {item} of {Words("ItemsPreAffix")} {affix}$";
				default: return $"^{item}$";
			}
		}

		[Fact]
		public void GameStartWithoutSavesFolderMakesTheDungeonAndMMakesANewOne()
		{
			using (Play play = new Play())
			{
				string map = Path.Combine(play.SavesPath, "map.png");
				Assert.True(File.Exists(map));
				string grid = play.Show("Grid");
				// The floor has a four-digit tile count and the walls a three-digit one.
				Assert.Matches(@"Floor tiles=\d{4}", grid);
				Assert.Matches(@"Walls tiles=\d{3}", grid);
				Assert.Contains("MapImage image=drawn", play.Show("Canvas/MiniMap"));

				Teleport town = play.Find<Teleport>("TeleportTown"), entrance = play.Find<Teleport>("TeleportDungeonEntrance");
				// The town and entrance teleports point at each other.
				Assert.Same(entrance, town.secondTeleport);
				Assert.Same(town, entrance.secondTeleport);
				DungeonGen gen = play.Find<DungeonGen>("DungeonGen");
				int[,] steps = Steps(gen);
				int most = steps.Cast<int>().Max();
				Vector3 at = entrance.transform.position;
				// The entrance stands one tile right of a room's centre. Some cell inside that
				// room's bounds must have the largest step count, which makes it the room farthest
				// from the first.
				DungeonGen.FinalDungeonRoom room = gen.realRooms.Find(r => r.centerX + 1 == at.x && r.centerY == at.y);
				bool farthest = false;
				for (int x = room.centerX - room.width / 2; x <= room.centerX + room.width / 2; x++)
					for (int y = room.centerY - room.height / 2; y <= room.centerY + room.height / 2; y++)
						farthest |= steps[x, y] == most;
				Assert.True(farthest);

				File.Delete(map);
				// M builds a new dungeon, which rewrites the map file and moves the entrance.
				play.Run("key M");
				Assert.True(File.Exists(map));
				Assert.NotEqual(at, entrance.transform.position);

				// With a 300 by 300 field, after two rebuilds the floor tilemap's tile count
				// equals the number of non-zero floor cells.
				gen.fieldWidth = gen.fieldHeight = 300;
				play.Run("key M", "key M");
				Assert.Equal(gen.realFloor.field.Cast<int>().Count(cell => cell != 0), gen.floorTiles.tileCount);
				play.NoErrors();
			}
		}

		[Fact]
		public void EveryRoomIsReachableFromTheFirstOverFloorTiles()
		{
			for (int seed = 1; seed <= 3; seed++)
				using (Play play = new Play("Game", seed))
				{
					DungeonGen gen = play.Find<DungeonGen>("DungeonGen");
					// Reachability is checked both for the dungeon built at start and for the one
					// rebuilt with M.
					foreach (string command in new[] { "frames 1", "key M" })
					{
						play.Run(command);
						int[,] steps = Steps(gen);
						Assert.All(gen.realRooms, r => Assert.NotEqual(0, steps[r.centerX, r.centerY]));
					}
				}
		}

		[Fact]
		public void BoundKeysMoveThePlayerTheCameraFollowsAndETeleports()
		{
			using (Play play = new Play())
			{
				Transform player = play.Player.transform, rig = play.Find("CameraRig").transform;
				// Each held frame moves 0.1 units. So 10 frames of A take x from -12 to about -13
				// and flip the sprite, W raises y to about 9, and S followed by 40 frames of D
				// ends near x -9.
				Assert.Contains("Char sprite=Skin0 flipped", play.Run("hold A 10", "show Player"));
				Assert.InRange(player.position.x, -13.2f, -12.8f);
				play.Run("hold W 10");
				Assert.InRange(player.position.y, 8.8f, 9.2f);
				Assert.DoesNotContain("flipped", play.Run("hold S 10", "hold D 40", "show Player"));
				Assert.InRange(player.position.x, -9.2f, -8.8f);
				// The camera rig matches the player's position after both moves and teleports.
				Assert.Equal(player.position, rig.position);

				// E teleports to the dungeon entrance, and a second E returns the player to the
				// town spot at (-8, 8).
				play.Run("key E");
				Assert.Equal(play.Find("TeleportDungeonEntrance").transform.position, player.position);
				Assert.Equal(player.position, rig.position);
				play.Run("key E");
				Assert.Equal(new Vector3(-8, 8, 0), player.position);
				play.NoErrors();
			}
		}

		[Fact]
		public void BagOpensWithEClosesWhenWalkingAwayReopensAndIsGoneAfter45Seconds()
		{
			using (Play play = new Play())
			{
				// E opens the nearby bag, which holds 3 to 5 items. One step with D hides it, and
				// pressing E again shows the same contents.
				string bag = play.Run("key E", "show Canvas/BagWindow(Clone)");
				MatchCollection items = Regex.Matches(bag, @"Slot\d+/.* item=.*");
				Assert.InRange(items.Count, 3, 5);
				Assert.EndsWith("(hidden)", play.Run("hold D 1", "frames 1", "show Canvas/BagWindow(Clone)").Split('\n')[0]);
				Assert.Equal(bag, play.Run("key E", "show Canvas/BagWindow(Clone)"));

				// Take all empties the bag, and each item line then appears in the inventory.
				// After 45 seconds neither the bag nor its window exists.
				play.Run("click Canvas/BagWindow(Clone)/TakeAllButton");
				Assert.DoesNotContain("item=", play.Show("Canvas/BagWindow(Clone)"));
				string inventory = play.Show("Canvas/Inventory");
				foreach (Match item in items) Assert.Contains(item.Value, inventory);

				Assert.Contains("nothing at Bag", play.Run("wait 45", "show Bag"));
				Assert.Contains("nothing at Canvas/BagWindow(Clone)", play.Show("Canvas/BagWindow(Clone)"));
				play.NoErrors();
			}
		}

		[Fact]
		public void BagLootFollowsItsSettingsWithNamesByQuality()
		{
			for (int seed = 1; seed <= 6; seed++)
				using (Play play = new Play("Game", seed))
				{
					// The regex groups are name, quality and type. Each seed's bag has one weapon,
					// one magic ring, one Strength Potion and up to two epic armors, with exactly
					// three items that are not armor.
					List<Match> items = Regex.Matches(play.Run("key E", "show Canvas/BagWindow(Clone)"), "item=\"(.*)\" (\\w+) (\\w+) price").ToList();
					Assert.Single(items, i => i.Groups[3].Value == "weapon");
					Assert.Single(items, i => i.Groups[3].Value == "ring" && i.Groups[2].Value == "magic");
					Assert.Single(items, i => i.Groups[1].Value == "Strength Potion");
					Assert.InRange(items.Count(i => i.Groups[3].Value == "armor" && i.Groups[2].Value == "epic"), 0, 2);
					Assert.Equal(3, items.Count(i => i.Groups[3].Value != "armor"));
					// Every item name matches the pattern for its quality.
					Assert.All(items, i => Assert.Matches(NamePattern(i.Groups[2].Value), i.Groups[1].Value));
				}
		}

		[Fact]
		public void MagicFindShiftsRolledQualitiesUpToItsCapOf200()
		{
			using (Play play = new Play())
			{
				ItemGenerator generator = play.Find<ItemGenerator>("ItemGenerator");
				Func<float, List<UIItem>> roll = magicFind =>
				{
					// Adding the difference sets MagicFind to the target value. Reseeding with 7
					// makes each batch of 400 rings roll from the same random stream.
					play.Player.stats.AddValueToPlayerStat(ItemMagicStatsType.MagicFind, magicFind - play.Player.stats.MagicFind);
					play.Run("seed 7");
					return Enumerable.Range(0, 400).Select(i => generator.GenerateItem(null, ItemType.ring, ItemQuality.RANDOM, 100)).ToList();
				};
				// At 0 most rings are common, while at 200 few are, with magic more than doubled
				// and crap reduced. A value of 1000 rolls exactly like 200, which shows the cap.
				List<UIItem> none = roll(0), most = roll(200), capped = roll(1000);
				Assert.InRange(none.Count(i => i.itemQuality == ItemQuality.common), 200, 280);
				Assert.InRange(most.Count(i => i.itemQuality == ItemQuality.common), 10, 50);
				Assert.True(most.Count(i => i.itemQuality == ItemQuality.magic) > 2 * none.Count(i => i.itemQuality == ItemQuality.magic));
				Assert.True(most.Count(i => i.itemQuality == ItemQuality.crap) < none.Count(i => i.itemQuality == ItemQuality.crap));
				Assert.Equal(most.Select(i => i.itemQuality), capped.Select(i => i.itemQuality));
				Assert.All(none.Concat(most), i => Assert.Matches(NamePattern(i.itemQuality.ToString()), i.itemName));
				play.NoErrors();
			}
		}

		[Fact]
		public void MinimapFollowsThePlayerAndClearsTheFogWhereHeHasBeen()
		{
			using (Play play = new Play())
			{
				// 384 cells are cleared at the start, and walking left for 30 frames clears no
				// more.
				Assert.Contains("Fog fog cleared=384", play.Show("Canvas/MiniMap"));
				Assert.Contains("Fog fog cleared=384", play.Run("hold A 30", "show Canvas/MiniMap"));
				int before = int.Parse(Regex.Match(play.Run("hold D 70", "frames 1", "show Canvas/MiniMap"), @"cleared=(\d+)").Groups[1].Value);

				play.Run("key E", "frames 1");
				Vector3 at = play.Player.transform.position;
				string map = play.Show("Canvas/MiniMap");
				// Teleporting clears a new 64 by 64 area. The map image sits at 1460 - 4x, 750 -
				// 4y, so it moves 4 units in the opposite direction for each world unit the player
				// moves.
				Assert.Contains("Fog fog cleared=" + (before + 64 * 64), map);
				Assert.Contains(string.Format(CultureInfo.InvariantCulture, "MapImage image=drawn at ({0:F2}, {1:F2})", 1460 - 4 * at.x, 750 - 4 * at.y), play.Show("Canvas/MiniMap/MapImage"));
				play.NoErrors();
			}
		}
	}
}
