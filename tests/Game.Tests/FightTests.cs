/*
 * Fight and pickup scenarios, each run on a fresh Play: Run takes text commands such as key
 * presses, held keys with a count, aiming at world coordinates and waits, and the assertions read
 * the player's stats and the text Show prints for a scene path. Run also returns the output of any
 * show command in its list, so some assertions read its result directly.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

namespace Game.Tests
{
	public class FightTests
	{
		[Fact]
		public void SlugChasesShootsAndDiesGivingXpTheLevelMessageDropsAndAPuddle()
		{
			using (Play play = new Play())
			{
				// Starting at 50 XP, killing the slug must bring the player to level 2 with the XP
				// bar reading 10 / 400, as checked below.
				play.Player.stats.xp = 50;
				Transform slug = play.Find("ObjectPooler/GreenSlug(Clone)").transform;
				play.Run("key Z", "hold D 20");
				Assert.InRange(slug.position.x, -11.8f, -11.2f);

				play.Run("aim -12 8", "hold Mouse0 160");
				Vector3 died = slug.position;
				// The dead slug stays under the pool, but the first line Show prints for it ends
				// in (hidden).
				Assert.EndsWith("(hidden)", play.Show("ObjectPooler/GreenSlug(Clone)").Split('\n')[0]);
				Assert.Contains("CombatTextItem(Clone) text=\"6\"", play.Show("Canvas"));
				Assert.Contains("Char sprite=Skin0 colour=0.14,1,0.15,1", play.Show("Player"));
				Assert.True(play.Player.stats.health < 130);
				// The pattern accepts 70, 80 or 90 green splash particles.
				Assert.Matches("Splashgreen emitted=[7-9]0", play.Show("Particles"));
				string log = play.Show("Canvas/Log");
				Assert.Contains("Level increased to 2! XP to next level is 400", log);
				Assert.Contains("text=\"10 / 400\"", play.Show("Canvas/XpBar"));
				Assert.Contains("SlugPuddle(Clone) sprite=SlugPuddle at " + died, play.Show("SlugPuddle(Clone)"));
				Assert.Equal(Vector3.one * 2.4f, play.Find("SlugPuddle(Clone)").transform.localScale);
				Assert.Contains("Picked up a Health Potion.", log);
				Assert.Matches(@"Picked up \d+ Gold\.", log);
				play.NoErrors();
			}
		}

		[Fact]
		public void PlayerPicksUpDrinksIsPoisonedDiesRevivesRegeneratesAndCanBeInvulnerable()
		{
			using (Play play = new Play())
			{
				PlayerStats stats = play.Player.stats;
				// Walking down and then right crosses a potion and 50 gold, and Run returns the
				// log because the last command shows it.
				string picked = play.Run("hold S 20", "hold D 10", "show Canvas/Log");
				Assert.Contains("Picked up a Health Potion.", picked);
				Assert.Contains("Picked up 50 Gold.", picked);
				Assert.Contains("CountText text=\"1\"", play.Show("Canvas/HealthPotions"));
				Assert.Contains("Gold text=\"50\"", play.Show("Canvas/Inventory"));

				play.Run("key Z", "wait 1.6");
				Assert.True(stats.isPoisoned);
				Assert.True(stats.health < 130);
				Assert.Contains("INVULNERABLE", play.Run("key F4", "key Q", "show Canvas/Invulnerable"));
				Assert.Equal(130, stats.health);
				Assert.Equal(0, stats.healthPotionsCount);
				Assert.Contains("Char sprite=Skin0 at", play.Run("wait 5.2", "show Player"));
				Assert.False(stats.isPoisoned);
				Assert.Equal(130, stats.health);

				stats.health = 1;
				Assert.Contains("Char sprite=DeadPlayer", play.Run("key F4", "wait 1.6", "show Player"));
				Assert.Contains("text=\"0 / 130\"", play.Show("Canvas/HealthBar"));
				Assert.Contains("Char sprite=Skin0", play.Run("key F2", "show Player"));
				Assert.Equal(130, stats.health);

				stats.mana = 10;
				stats.manaPotionsCount = 1;
				play.Run("key C");
				// The third argument compares to 3 decimal places: the potion takes mana from 10
				// to 38, and one second of waiting adds 3 more, giving 41.
				Assert.Equal(38, stats.mana, 3);
				play.Run("wait 1");
				Assert.Equal(41, stats.mana, 3);
				play.NoErrors();
			}
		}

		[Fact]
		public void PlayerBulletsStopAtWallsWithASparkle()
		{
			using (Play play = new Play())
			{
				play.Run("hold D 30", "key E");
				Vector3 at = play.Player.transform.position;
				Tilemap walls = play.Find<Tilemap>("Grid/Walls");
				// Cells are checked leftward along the player's row, one unit at a time, until the
				// Walls tilemap holds a tile there.
				int x = (int)at.x;
				while (!walls.HasTile(new Vector3Int(x, (int)at.y, 0))) x--;
				// The walk left is sized from the gap to that wall less 3, and the shot aims at
				// the wall cell, so the bullet's flight ends at the wall.
				play.Run("hold A " + (int)((at.x - x - 3) * 10), "aim " + x + " " + at.y, "hold Mouse0 15");
				Assert.Contains("Sparklered emitted=10", play.Show("Particles"));
				Assert.DoesNotContain("PlayerBullet", play.Show("ObjectPooler"));
				play.NoErrors();
			}
		}

		[Fact]
		public void AHealthPotionStaysOnTheGroundWhileTheLimitIsCarried()
		{
			using (Play play = new Play())
			{
				play.Player.stats.healthPotionsCount = 10;
				// With 10 already carried, walking onto the potion must leave it lying at its spot
				// with the count unchanged.
				Assert.Contains("HealthPotion sprite=HealthPotion at (-12.00, 6.00, 0.00)", play.Run("hold S 20", "frames 30", "show HealthPotion"));
				Assert.Equal(10, play.Player.stats.healthPotionsCount);
				play.NoErrors();
			}
		}
	}
}
