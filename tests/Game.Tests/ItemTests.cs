/*
 * Inventory, equipment, shop and stash scenarios played through Play: commands click, drag and
 * hover slot paths under the Canvas panels, and the assertions read the item names, stat texts and
 * log lines that Show prints, along with PlayerStats values. Several numbers tie the tests
 * together. F1 leaves the player 1000 gold, the War Sword trades at 180 and the Iron Helm at 70,
 * so buying both leaves 750. Selling uses the same prices as buying.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ItemTests
	{
		/// <summary>
		/// A test appends a slot name to these paths, and '/#1' after it reaches the item object in
		/// that slot, which Find&lt;UIItem&gt; and .name read.
		/// </summary>
		const string Inv = "Canvas/Inventory/SlotsPanel/Slots/";
		const string Shop = "Canvas/Shop/SlotsPanel/Slots/";
		const string Eq = "Canvas/Character/SlotsPanel/Slots/";

		/// <summary>
		/// Only bullets whose own object is active are kept, so bullets waiting in the pool don't
		/// count as flying.
		/// </summary>
		static BulletNew[] FlyingBullets(Play play)
		{
			return play.Find("ObjectPooler").GetComponentsInChildren<BulletNew>().Where(b => b.gameObject.activeSelf).ToArray();
		}

		[Fact]
		public void ItemsAreMovedEquippedDestroyedAndDrunk()
		{
			using (Play play = new Play())
			{
				// F1 gives the gold and F3 opens the shop. Each right-click buys into the next
				// free inventory slot, so the War Sword, Leather Armor, Iron Helm and the item
				// from shop Slot6 fill Slot0 to Slot3. The item F5 then adds must land in Slot4.
				play.Run("key F1", "key F3", "click " + Shop + "Slot0/#1 right", "click " + Shop + "Slot3/#1 right",
					"click " + Shop + "Slot4/#1 right", "click " + Shop + "Slot6/#1 right", "click Canvas/Shop/CloseButton", "key F5");
				Assert.Contains("item=", play.Show(Inv + "Slot4"));

				// Dragging onto an occupied inventory slot swaps the two items.
				play.Run("drag " + Inv + "Slot0/#1 " + Inv + "Slot1");
				Assert.Contains("War Sword", play.Show(Inv + "Slot1"));
				Assert.Contains("Leather Armor", play.Show(Inv + "Slot0"));

				// Right-click and double-click both equip, and equipping the sword puts the Short
				// Sword back in Slot1. Defense 7 is the armor's 4 plus 3 from the helm.
				play.Run("click " + Inv + "Slot1/#1 right", "click " + Inv + "Slot2/#1 left 2", "key P", "drag " + Inv + "Slot0/#1 " + Eq + "ArmorSlot");
				Assert.Contains("War Sword", play.Show(Eq + "WeaponSlot"));
				Assert.Contains("Iron Helm", play.Show(Eq + "HelmSlot"));
				Assert.Contains("Leather Armor", play.Show(Eq + "ArmorSlot"));
				Assert.Contains("Short Sword", play.Show(Inv + "Slot1"));
				Assert.Contains("text=\"7\"", play.Show("Canvas/PlayerStats/Defense"));
				// Dropping an equipped item on its own slot keeps it there. Damage shows 16, which
				// is the 16.1 of ClassAndEquipmentMakeTheStats rounded.
				play.Run("drag " + Eq + "WeaponSlot/#1 " + Eq + "WeaponSlot");
				Assert.Contains("War Sword", play.Show(Eq + "WeaponSlot"));
				Assert.Contains("text=\"16\"", play.Show("Canvas/PlayerStats/Damage"));

				// Right-click unequips the helm into the first free inventory slot, Slot0, while
				// the drag sends the armor to the chosen Slot9.
				play.Run("click " + Eq + "HelmSlot/#1 right", "drag " + Eq + "ArmorSlot/#1 " + Inv + "Slot9");
				Assert.DoesNotContain("item=", play.Show(Eq + "ArmorSlot") + play.Show(Eq + "HelmSlot"));
				Assert.Contains("Iron Helm", play.Show(Inv + "Slot0"));
				Assert.Contains("Leather Armor", play.Show(Inv + "Slot9"));
				Assert.Equal(0f, play.Player.stats.Defense);

				// A middle click asks before destroying the item, and the slot empties only after
				// Yes.
				play.Run("click " + Inv + "Slot1/#1 middle");
				Assert.Contains("DialogText text=\"Destroy item?\"", play.Show("Canvas/Dialog"));
				play.Run("click Canvas/Dialog/YesButton");
				Assert.DoesNotContain("item=", play.Show(Inv + "Slot1"));

				// With a stack of 2, each right-click uses one and adds 1 to the Warrior's
				// Strength of 15: first 16 with one left, then 17 with the slot empty.
				play.Find<UIItem>(Inv + "Slot3/#1").count = 2;
				play.Run("key P", "click " + Inv + "Slot3/#1 right");
				Assert.Contains("Strength increased by 1", play.Show("Canvas/Log"));
				Assert.Contains("text=\"16\"", play.Show("Canvas/PlayerStats/Strength"));
				Assert.Contains("CountText text=\"1\"", play.Show(Inv + "Slot3"));
				play.Run("click " + Inv + "Slot3/#1 right");
				Assert.Contains("text=\"17\"", play.Show("Canvas/PlayerStats/Strength"));
				Assert.DoesNotContain("item=", play.Show(Inv + "Slot3"));
				play.NoErrors();
			}
		}

		[Fact]
		public void HoveredItemShowsTooltipBesideTheEquippedOne()
		{
			using (Play play = new Play())
			{
				// Hovering the shop's War Sword shows its tooltip and, beside it at a larger x, a
				// second tooltip for the equipped Short Sword.
				play.Run("key F3", "hover " + Shop + "Slot0/#1");
				string tip = play.Show("Canvas/ToolTip");
				Assert.StartsWith("Canvas/ToolTip at (806.00, 664.00)\n", tip.Replace("\r", ""));
				foreach (string line in new[] { "\"War Sword\"", "\"Common Sword\"", "Damage: <color=orange> 14 </color>", "Shots per Second: 2.5", "Gold Price: 180", "Drag, RightMouse to buy" })
					Assert.Contains(line, tip);
				string equipped = play.Show("Canvas/EquipmentToolTip");
				Assert.StartsWith("Canvas/EquipmentToolTip at (1050.00, 664.00)\n", equipped.Replace("\r", ""));
				Assert.Contains("\"Short Sword\"", equipped);

				play.Run("unhover " + Shop + "Slot0/#1");
				Assert.Contains("(hidden)", play.Show("Canvas/ToolTip/Header"));

				// The Leather Armor tooltip lists its defense and stats, and its equipment tooltip
				// stays hidden because no armor is worn.
				play.Run("hover " + Shop + "Slot3/#1");
				tip = play.Show("Canvas/ToolTip");
				Assert.Contains("Defense: <color=orange> 4 </color>", tip);
				Assert.Contains("Stat0 text=\"Vitality: 1\"", tip);
				Assert.Contains("(hidden)", play.Show("Canvas/EquipmentToolTip/Header"));

				// A red header (1,0,0,1) with no equipment tooltip marks an item the class can't
				// use: the Hunting Bow for the default class, and the War Sword once the class is
				// set to wizard.
				play.Run("hover " + Shop + "Slot2/#1");
				Assert.Contains("HeaderText text=\"Hunting Bow\" colour=1,0,0,1", play.Show("Canvas/ToolTip"));
				Assert.Contains("(hidden)", play.Show("Canvas/EquipmentToolTip/Header"));

				play.Player.stats.playerClass = PlayerClass.wizard;
				play.Run("hover " + Shop + "Slot0/#1");
				Assert.Contains("HeaderText text=\"War Sword\" colour=1,0,0,1", play.Show("Canvas/ToolTip"));
				Assert.Contains("(hidden)", play.Show("Canvas/EquipmentToolTip/Header"));
				play.NoErrors();
			}
		}

		[Fact]
		public void ShopBuysAndSellsForGold()
		{
			using (Play play = new Play())
			{
				play.Run("key F3");
				Assert.DoesNotContain("(hidden)", play.Show("Canvas/Shop/HeaderText") + play.Show("Canvas/Inventory/HeaderText"));

				// Without F1 the purchase is refused, and the sword stays in the shop.
				play.Run("click " + Shop + "Slot0/#1 right");
				Assert.Contains("Not enough gold.", play.Show("Canvas/Log"));
				Assert.Contains("War Sword", play.Show(Shop + "Slot0"));

				play.Run("key F1");
				Assert.Contains("text=\"1000\"", play.Show("Canvas/Inventory/Gold"));
				// Starting from 1000, buying the sword for 180 and the helm for 70 leaves 750.
				// Selling them back returns 930 and then 1000, and each sold item goes back to its
				// shop slot.
				play.Run("click " + Shop + "Slot0/#1 right", "drag " + Shop + "Slot4/#1 " + Inv + "Slot5");
				Assert.Equal(750UL, play.Player.stats.gold);
				Assert.Contains("War Sword", play.Show(Inv + "Slot0"));
				Assert.Contains("Iron Helm", play.Show(Inv + "Slot5"));

				play.Run("click " + Inv + "Slot0/#1 right");
				Assert.Equal(930UL, play.Player.stats.gold);
				Assert.Contains("Sold War Sword for 180 gold.", play.Show("Canvas/Log"));
				Assert.Contains("War Sword", play.Show(Shop + "Slot0"));
				play.Run("drag " + Inv + "Slot5/#1 " + Shop + "Slot4");
				Assert.Equal(1000UL, play.Player.stats.gold);
				Assert.Contains("text=\"1000\"", play.Show("Canvas/Inventory/Gold"));
				Assert.Contains("Iron Helm", play.Show(Shop + "Slot4"));
				play.NoErrors();
			}
		}

		[Fact]
		public void ShopRefusesWithoutGoldOrRoom()
		{
			using (Play play = new Play())
			{
				// A purchase made by drag is refused the same way when gold is short.
				play.Run("key F3", "drag " + Shop + "Slot4/#1 " + Inv + "Slot2");
				Assert.Contains("Not enough gold.", play.Show("Canvas/Log"));
				Assert.Contains("Iron Helm", play.Show(Shop + "Slot4"));

				// The F5 item holds Slot0, so the dragged helm lands in Slot1 rather than
				// swapping, and 1000 − 70 leaves 930.
				play.Run("key F1", "key F5", "drag " + Shop + "Slot4/#1 " + Inv + "Slot0");
				Assert.Contains("Iron Helm", play.Show(Inv + "Slot1"));
				Assert.Equal(930UL, play.Player.stats.gold);

				// These 38 items, with the two already held, fill the inventory. Both purchases
				// below, one by click and one by drag, must log "Inventory is full!" and cost
				// nothing.
				play.Run(Enumerable.Repeat("key F5", 38).ToArray());
				play.Run("click " + Shop + "Slot0/#1 right", "drag " + Shop + "Slot1/#1 " + Inv + "Slot3");
				// Splitting the log on the message gives one more piece than the message has
				// occurrences, so the count here is 2.
				Assert.Equal(2, play.Show("Canvas/Log").Split("Inventory is full!").Length - 1);
				Assert.Equal(930UL, play.Player.stats.gold);
				Assert.Contains("War Sword", play.Show(Shop + "Slot0"));
				Assert.Contains("Oak Staff", play.Show(Shop + "Slot1"));
				play.NoErrors();
			}
		}

		[Fact]
		public void StashesTakeAndGiveItems()
		{
			using (Play play = new Play())
			{
				// The two F5 items fill Slot0 and Slot1, and the names are kept so they can be
				// followed through both stashes.
				play.Run("key F5", "key F5", "key I", "click Canvas/StashButton", "click Canvas/SharedStashButton");
				Assert.DoesNotContain("(hidden)", play.Show("Canvas/Stash/HeaderText") + play.Show("Canvas/SharedStash/HeaderText"));
				string first = play.Find(Inv + "Slot0/#1").name, second = play.Find(Inv + "Slot1/#1").name;

				// Right-click moves an item to the first free Stash slot, while the drag places
				// the second in SharedStash Slot3. Together they leave the inventory empty.
				play.Run("click " + Inv + "Slot0/#1 right", "drag " + Inv + "Slot1/#1 Canvas/SharedStash/SlotsPanel/Slots/Slot3");
				Assert.Contains(first, play.Show("Canvas/Stash/SlotsPanel/Slots/Slot0"));
				Assert.Contains(second, play.Show("Canvas/SharedStash/SlotsPanel/Slots/Slot3"));
				Assert.DoesNotContain("item=", play.Show("Canvas/Inventory/SlotsPanel"));

				// The way back mirrors this: right-click returns the first item to the first free
				// inventory slot, and the drag puts the second in Slot7.
				play.Run("click Canvas/Stash/SlotsPanel/Slots/Slot0/#1 right", "drag Canvas/SharedStash/SlotsPanel/Slots/Slot3/#1 " + Inv + "Slot7");
				Assert.Contains(first, play.Show(Inv + "Slot0"));
				Assert.Contains(second, play.Show(Inv + "Slot7"));
				Assert.DoesNotContain("item=", play.Show("Canvas/Stash/SlotsPanel") + play.Show("Canvas/SharedStash/SlotsPanel"));
				play.NoErrors();
			}
		}

		[Fact]
		public void WeaponFiresItsSpreadWithCriticalHits()
		{
			using (Play play = new Play("Menu"))
			{
				play.NewGame("Hero", "Rogue");
				// The Rogue's starting weapon fires a single, non-critical bullet that carries the
				// player's Damage.
				play.Run("aim -12 12", "hold Mouse0 1");
				BulletNew single = Assert.Single(FlyingBullets(play));
				Assert.False(single.isCritical);
				Assert.Equal(play.Player.stats.Damage, single.damage);

				// A critical chance of 100 makes every bullet critical, and critical damage of 50
				// scales damage by 1.5, as asserted below.
				play.Player.stats.AddValueToPlayerStat(ItemMagicStatsType.CriticalChance, 100);
				play.Player.stats.AddValueToPlayerStat(ItemMagicStatsType.CriticalDamage, 50);
				play.Run("key F1", "key F3", "click " + Shop + "Slot2/#1 right", "click Canvas/Shop/CloseButton", "click " + Inv + "Slot0/#1 right",
					"wait 1", "aim -12 12", "hold Mouse0 1");
				BulletNew[] volley = FlyingBullets(play);
				Assert.Equal(3, volley.Length);
				Assert.All(volley, b => Assert.True(b.isCritical));
				Assert.All(volley, b => Assert.Equal(play.Player.stats.Damage * 1.5f, b.damage, 3));
				// Directions are turned into degrees and sorted: the volley's centre is at 90,
				// with one bullet 8 degrees to either side.
				float[] angles = volley.Select(b => Mathf.Atan2(b.direction.y, b.direction.x) * Mathf.Rad2Deg).OrderBy(a => a).ToArray();
				Assert.Equal(new[] { 82f, 90f, 98f }, angles, (a, b) => Math.Abs(a - b) < 0.01f);

				// Once the weapon is unequipped, firing only logs "You have no weapon!" and no
				// bullet leaves the pool.
				play.Run("key P", "click " + Eq + "WeaponSlot/#1 right", "key P", "wait 1", "aim -12 12", "hold Mouse0 1");
				Assert.Contains("You have no weapon!", play.Show("Canvas/Log"));
				Assert.Empty(FlyingBullets(play));
				play.NoErrors();
			}
		}

		[Fact]
		public void ClassAndEquipmentMakeTheStats()
		{
			// Each tuple gives a class with its expected health bar, mana bar, Strength text and
			// starting weapon, checked on a new game.
			foreach ((string cls, string health, string mana, string strength, string weapon) in new[] {
				("Warrior", "130 / 130", "70 / 70", "15", "Short Sword"), ("Wizard", "70 / 70", "130 / 130", "10", "Apprentice Staff") })
				using (Play play = new Play("Menu"))
				{
					play.NewGame("Hero", cls);
					Assert.Contains(health, play.Show("Canvas/HealthBar"));
					Assert.Contains(mana, play.Show("Canvas/ManaBar"));
					Assert.Contains("text=\"" + strength + "\"", play.Show("Canvas/PlayerStats/Strength"));
					Assert.Contains(weapon, play.Show(Eq + "WeaponSlot"));
					Assert.Contains(cls, play.Show("Canvas/PlayerStats/Class"));
				}

			using (Play play = new Play())
			{
				// The default game starts with 5.75 damage. The War Sword raises it to 16.1, which
				// is the sword's tooltip damage of 14 times 1.15. The Leather Armor's Vitality 1
				// lifts maximum health from 130 to 132, and its Defense is 4.
				Assert.Equal(5.75f, play.Player.stats.Damage, 3);
				play.Run("key F1", "key F3", "click " + Shop + "Slot0/#1 right", "click " + Shop + "Slot3/#1 right", "click Canvas/Shop/CloseButton",
					"click " + Inv + "Slot0/#1 right", "click " + Inv + "Slot1/#1 right");
				Assert.Equal(132f, play.Player.stats.MaximumHealth);
				Assert.Equal(4f, play.Player.stats.Defense);
				Assert.Equal(16.1f, play.Player.stats.Damage, 3);
				Assert.Contains("text=\"132\"", play.Show("Canvas/PlayerStats/MaximumHealth"));
				Assert.Contains("text=\"16\"", play.Show("Canvas/PlayerStats/Damage"));

				// The armor slot refuses the sword, so it stays equipped and damage is unchanged.
				play.Run("key P", "drag " + Eq + "WeaponSlot/#1 " + Eq + "ArmorSlot");
				Assert.Contains("War Sword", play.Show(Eq + "WeaponSlot"));
				Assert.Equal(16.1f, play.Player.stats.Damage, 3);

				// Unequipping the armor takes back its 2 health and 4 defense.
				play.Run("click " + Eq + "ArmorSlot/#1 right");
				Assert.Equal(130f, play.Player.stats.MaximumHealth);
				Assert.Equal(0f, play.Player.stats.Defense);
				Assert.Contains("text=\"0\"", play.Show("Canvas/PlayerStats/Defense"));
				play.NoErrors();
			}
		}

		[Fact]
		public void SlotsAcceptOnlyTheirItems()
		{
			using (Play play = new Play("Menu"))
			{
				play.NewGame("Hero", "Wizard");
				// A Wizard can't put the War Sword in the weapon slot, by drag or by double-click,
				// and the Iron Helm can't go in the armor slot. Both stay in the inventory, and
				// the Apprentice Staff stays equipped.
				play.Run("key F1", "key F3", "click " + Shop + "Slot0/#1 right", "click " + Shop + "Slot4/#1 right", "click Canvas/Shop/CloseButton",
					"key P", "drag " + Inv + "Slot0/#1 " + Eq + "WeaponSlot", "click " + Inv + "Slot0/#1 left 2", "drag " + Inv + "Slot1/#1 " + Eq + "ArmorSlot");
				Assert.Contains("War Sword", play.Show(Inv + "Slot0"));
				Assert.Contains("Iron Helm", play.Show(Inv + "Slot1"));
				Assert.Contains("Apprentice Staff", play.Show(Eq + "WeaponSlot"));
				Assert.DoesNotContain("item=", play.Show(Eq + "ArmorSlot"));

				play.Run("drag " + Inv + "Slot1/#1 " + Eq + "HelmSlot");
				Assert.Contains("Iron Helm", play.Show(Eq + "HelmSlot"));

				// An item still in the shop can't be dragged into an equipment slot or a stash,
				// and gold stays at the 750 left by the two purchases.
				play.Run("key F3", "click Canvas/StashButton", "drag " + Shop + "Slot1/#1 " + Eq + "WeaponSlot",
					"drag " + Shop + "Slot1/#1 Canvas/Stash/SlotsPanel/Slots/Slot0");
				Assert.Contains("Oak Staff", play.Show(Shop + "Slot1"));
				Assert.Contains("Apprentice Staff", play.Show(Eq + "WeaponSlot"));
				Assert.DoesNotContain("item=", play.Show("Canvas/Stash/SlotsPanel"));
				Assert.Equal(750UL, play.Player.stats.gold);
				play.NoErrors();
			}
		}
	}
}
