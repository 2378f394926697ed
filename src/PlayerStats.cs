/*
 * Holds a character's serializable progress and stats, and derives combat and survival values from
 * them. Base values live in playerStats, with one entry per stat type created by Initialize.
 * GetAllEquipmentStats rebuilds equipmentStats from the equipped items, merging values of the same
 * type. Each derived property adds the base and equipment values for its type, then applies its
 * own formula. Initialize must run before MakeNewPlayer or any stat access, because the lookups
 * work on these lists.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
[Serializable]
public class PlayerStats {
  public string playerName = "Player01";
  public int level;
  public PlayerClass playerClass;
  public int skinNumber;
  public ulong xp;
  public int attributePoints;
  public ulong gold;
  public float health;
  public float mana;
  public bool isDead;
  public bool isPoisoned;
  public int healthPotionsCount;
  public int manaPotionsCount;
  /// <summary>
  /// Base values, one entry per stat type after Initialize; a missing type reads as 0.
  /// </summary>
  public List<ItemMagicStat> playerStats;
  /// <summary>
  /// Summed equipment values with at most one entry per type, as built by GetAllEquipmentStats.
  /// </summary>
  public List<ItemMagicStat> equipmentStats;

  public int AttributePoints {
    get { return attributePoints; }
    set { attributePoints = value; }
  }

  public float Strength {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.Strength) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.Strength); }
    // The setter writes only the base value, so reading Strength back also includes any equipment
    // bonus; the same holds for the other attribute properties.
    set { SetPlayerStatValue(ItemMagicStatsType.Strength, value); }
  }

  public float Vitality {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.Vitality) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.Vitality); }
    set { SetPlayerStatValue(ItemMagicStatsType.Vitality, value); }
  }

  public float Swiftness {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.Swiftness) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.Swiftness); }
    set { SetPlayerStatValue(ItemMagicStatsType.Swiftness, value); }
  }

  public float Agility {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.Agility) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.Agility); }
    set { SetPlayerStatValue(ItemMagicStatsType.Agility, value); }
  }

  public float Recovery {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.Recovery) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.Recovery); }
    set { SetPlayerStatValue(ItemMagicStatsType.Recovery, value); }
  }

  public float Wisdom {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.Wisdom) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.Wisdom); }
    set { SetPlayerStatValue(ItemMagicStatsType.Wisdom, value); }
  }

  public float MaximumHealthPercent {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.MaximumHealthPercent) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.MaximumHealthPercent); }
  }

  public float MaximumHealth {
    get {
      float val = (Vitality * 2f) + GetPlayerStatValueByType(ItemMagicStatsType.MaximumHealth) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.MaximumHealth);
      // The percent applies to the whole sum: a warrior with Vitality 12 and base MaximumHealth
      // 106 gets 24 + 106 = 130, or 143 with 10 percent.
      return val + (val * (MaximumHealthPercent * 0.01f));
    }
  }

  public float MaximumManaPercent {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.MaximumManaPercent) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.MaximumManaPercent); }
  }

  public float MaximumMana {
    get {
      float val = (Wisdom * 1f) + GetPlayerStatValueByType(ItemMagicStatsType.MaximumMana) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.MaximumMana);
      // Wisdom counts once here, so a warrior's Wisdom 10 plus base 60 gives 70 mana before the
      // percent.
      return val + (val * (MaximumManaPercent * 0.01f));
    }
  }

  public float Defense {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.Defense) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.Defense); }
  }


  public float HealthRegenPerSecond {
    // A warrior with Recovery 15 has HealthRegen 22.5, which gives 2.25 per second.
    get { return HealthRegen * 0.1f; }
  }

  public float HealthRegen {
    get { return Recovery * 1.5f + GetPlayerStatValueByType(ItemMagicStatsType.HealthRegen) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.HealthRegen); }
  }

  public float ManaRegenPerSecond {
    // Wisdom 15 gives ManaRegen 22.5, which gives 4.5 per second.
    get { return ManaRegen * 0.2f; }
  }

  public float ManaRegen {
    get { return Wisdom * 1.50f + GetPlayerStatValueByType(ItemMagicStatsType.ManaRegen) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.ManaRegen); }
  }

  public float CriticalChance {
    // Clamped to 0..100 so it acts as a percent in DamagePerSecond.
    get { return Mathf.Clamp(GetPlayerStatValueByType(ItemMagicStatsType.CriticalChance) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.CriticalChance), 0, 100); }
  }

  public float CriticalDamage {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.CriticalDamage) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.CriticalDamage); }
  }

  public float Damage {
    // Strength adds one percent per point: damage 10 with Strength 15 gives 11.5.
    get { return (GetPlayerStatValueByType(ItemMagicStatsType.Damage) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.Damage)) * (1f + (Strength * 0.01f)); }
  }

  public float MovementSpeed {
    get {
      // Swiftness adds only 0.01 per point, so the class's base MovementSpeed dominates: a warrior
      // gets 6 + 0.08 = 6.08, and the result stays within 6 to 13.5.
      return Mathf.Clamp(Swiftness * 0.01f + GetPlayerStatValueByType(ItemMagicStatsType.MovementSpeed) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.MovementSpeed), 6f, 13.5f);
    }
  }

  public float ExperienceGain {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.ExperienceGain) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.ExperienceGain); }
  }

  public float MagicFind {
    get { return GetPlayerStatValueByType(ItemMagicStatsType.MagicFind) + GetEquipmentStatsStatValueByType(ItemMagicStatsType.MagicFind); }
  }


  public float ShotsPerSecond {
    get {
      // Only equipment supplies FireRate, and its inverse is the rate, so 0.25 gives 4 shots per
      // second.
      return ((1f / GetEquipmentStatsStatValueByType(ItemMagicStatsType.FireRate)));
    }
  }

  public float DamagePerSecond {
    get {
      // Both crit values act as percents: a 20 percent chance with 50 percent extra damage gives a
      // factor of 1 + 1000/10000 = 1.1.
      return Damage * ShotsPerSecond * (1f + CriticalDamage * CriticalChance / 10000f);
    }
  }

  public float ShotsAtOnce {
    get {
      return GetEquipmentStatsStatValueByType(ItemMagicStatsType.BulletAtOnce);
    }
  }
  
  /* CREATING NEW PLAYER */

  public void Initialize()
  {
    equipmentStats = new List<ItemMagicStat>();
    // Every type starts at 0, including RANDOM, so lookups find an entry and the class setup can
    // overwrite it.
    playerStats = new List<ItemMagicStat>()
    {
        new ItemMagicStat(ItemMagicStatsType.Strength, 0),
        new ItemMagicStat(ItemMagicStatsType.Vitality, 0),
        new ItemMagicStat(ItemMagicStatsType.Swiftness, 0),
        new ItemMagicStat(ItemMagicStatsType.Agility, 0),
        new ItemMagicStat(ItemMagicStatsType.Recovery, 0),
        new ItemMagicStat(ItemMagicStatsType.Wisdom, 0),
        new ItemMagicStat(ItemMagicStatsType.Damage, 0),
        new ItemMagicStat(ItemMagicStatsType.FireRate, 0),
        new ItemMagicStat(ItemMagicStatsType.BulletAtOnce, 0),
        new ItemMagicStat(ItemMagicStatsType.Defense, 0),
        new ItemMagicStat(ItemMagicStatsType.RANDOM, 0),
        new ItemMagicStat(ItemMagicStatsType.CriticalDamage, 0),
        new ItemMagicStat(ItemMagicStatsType.CriticalChance, 0),
        new ItemMagicStat(ItemMagicStatsType.MaximumHealth, 0),
        new ItemMagicStat(ItemMagicStatsType.MaximumMana, 0),
        new ItemMagicStat(ItemMagicStatsType.MaximumHealthPercent, 0),
        new ItemMagicStat(ItemMagicStatsType.MaximumManaPercent, 0),
        new ItemMagicStat(ItemMagicStatsType.HealthRegen, 0),
        new ItemMagicStat(ItemMagicStatsType.ManaRegen, 0),
        new ItemMagicStat(ItemMagicStatsType.MovementSpeed, 0),
        new ItemMagicStat(ItemMagicStatsType.ExperienceGain, 0),
        new ItemMagicStat(ItemMagicStatsType.MagicFind, 0)
    };
  }

  ItemMagicStat GetPlayerStatByType(ItemMagicStatsType statType)
  {
     // Returns the first entry of that type, or logs and returns null when none exists.
     ItemMagicStat ms = playerStats.Find(stat => stat.statType == statType);
     if (ms != null)
      return ms;
     else
     {
      Debug.Log("GetPlayerStatByType: PLAYER HAS NO STAT " + statType.ToString());
      return null;
     }
  }

  float GetPlayerStatValueByType(ItemMagicStatsType statType)
  {
     ItemMagicStat ms = GetPlayerStatByType(statType);
     if (ms != null)
      return ms.value;
     else
     {
      // A missing stat is logged twice, here and in GetPlayerStatByType, and reads as 0.
      Debug.Log("GetPlayerStatValueByType: PLAYER HAS NO STAT " + statType.ToString());
      return 0f;
     }
  }

  void SetPlayerStatValue(ItemMagicStatsType statType, float value)
  {
     ItemMagicStat ms = GetPlayerStatByType(statType);
     if (ms != null)
      ms.value = value;
     else
      Debug.Log("SetPlayerStatValue: PLAYER HAS NO STAT " + statType.ToString());
  }

  public void AddValueToPlayerStat(ItemMagicStatsType statType, float valueToAdd)
  {
     // Changes the base value only; a missing type is logged and ignored.
     ItemMagicStat ms = GetPlayerStatByType(statType);
     if (ms != null)
      ms.value += valueToAdd;
     else
      Debug.Log("AddValueToPlayerStat: PLAYER HAS NO STAT " + statType.ToString());
  }

  void CreateStartingWeapon(GameObject startingWeapon)
  {
    GameObject weaponObject = GameObject.Instantiate(startingWeapon, Vector3.zero, Quaternion.identity);
    UIItem item = weaponObject.GetComponent<UIItem>();
    // Unity gives an instantiated copy a clone suffix in its name, so the prefab's own name is
    // stored on the item.
    item.prefabName = startingWeapon.name;
    DataHolder.Instance.player.handWeaponSlot.PutItemInSlot(item);
  }

  public void MakeNewPlayer(PlayerClass newPlayerClass, string newName)
  {
    level = 1;
    // An empty name becomes "Player", while null is kept as it is.
    playerName = (newName != string.Empty) ? newName : "Player";
    xp = 0;
    gold = 0;
    isDead = false;
    isPoisoned = false;
    healthPotionsCount = 0;
    manaPotionsCount = 0;
    // An unknown class is logged and leaves playerClass and the stats unchanged, with no starting
    // weapon.
    switch (newPlayerClass)
    {
      case PlayerClass.warrior:
        CreateWarrior();
        break;
      case PlayerClass.rogue:
        CreateRogue();
        break;
      case PlayerClass.wizard:
        CreateWizard();
        break;
      default:
      Debug.Log("Unknown class on new character create : PlayerStatsScript");
      break;
    }
    // Runs after the class setup because the maxima derive from the stats it just set;
    // equipmentStats is used as it stands at this point.
    health = MaximumHealth;
    mana = MaximumMana;
  }

  void CreateWarrior()
  {
    // Sets the warrior's base values and gives a sword; the rogue and wizard versions differ only
    // in the numbers and the weapon.
    Debug.Log("Creating new warrior");
    playerClass = PlayerClass.warrior;
    SetPlayerStatValue(ItemMagicStatsType.MaximumHealth, 106);
    SetPlayerStatValue(ItemMagicStatsType.MaximumMana, 60);
    SetPlayerStatValue(ItemMagicStatsType.Strength, 15);
    SetPlayerStatValue(ItemMagicStatsType.Vitality, 12);
    SetPlayerStatValue(ItemMagicStatsType.Swiftness, 8);
    SetPlayerStatValue(ItemMagicStatsType.Agility, 10);
    SetPlayerStatValue(ItemMagicStatsType.Recovery, 15);
    SetPlayerStatValue(ItemMagicStatsType.Wisdom, 10);
    SetPlayerStatValue(ItemMagicStatsType.MovementSpeed, 6);
    CreateStartingWeapon(DataHolder.Instance.player.startingSword);
  }

  void CreateRogue()
  {
    Debug.Log("Creating new rogue");
    playerClass = PlayerClass.rogue;
    SetPlayerStatValue(ItemMagicStatsType.MaximumHealth, 80);
    SetPlayerStatValue(ItemMagicStatsType.MaximumMana, 90);
    SetPlayerStatValue(ItemMagicStatsType.Strength, 12);
    SetPlayerStatValue(ItemMagicStatsType.Vitality, 10);
    SetPlayerStatValue(ItemMagicStatsType.Swiftness, 12);
    SetPlayerStatValue(ItemMagicStatsType.Agility, 14);
    SetPlayerStatValue(ItemMagicStatsType.Recovery, 12);
    SetPlayerStatValue(ItemMagicStatsType.Wisdom, 10);
    SetPlayerStatValue(ItemMagicStatsType.MovementSpeed, 7);
    CreateStartingWeapon(DataHolder.Instance.player.startingBow);
  }

  void CreateWizard()
  {
    Debug.Log("Creating new wizard");
    playerClass = PlayerClass.wizard;
    SetPlayerStatValue(ItemMagicStatsType.MaximumHealth, 50);
    SetPlayerStatValue(ItemMagicStatsType.MaximumMana, 115);
    SetPlayerStatValue(ItemMagicStatsType.Strength, 10);
    SetPlayerStatValue(ItemMagicStatsType.Vitality, 10);
    SetPlayerStatValue(ItemMagicStatsType.Swiftness, 10);
    SetPlayerStatValue(ItemMagicStatsType.Agility, 14);
    SetPlayerStatValue(ItemMagicStatsType.Recovery, 11);
    SetPlayerStatValue(ItemMagicStatsType.Wisdom, 15);
    SetPlayerStatValue(ItemMagicStatsType.MovementSpeed, 6.5f);
    CreateStartingWeapon(DataHolder.Instance.player.startingStaff);
  }

  void AddEquipmentStatToEquipmentStats(ItemMagicStat ms) 
  {
     // Merging by type keeps one entry per type, and a new entry is a copy, so later additions
     // leave the item's own stat object unchanged.
     ItemMagicStat thisStat = equipmentStats.Find(stat => stat.statType == ms.statType);
     if (thisStat != null)
     {
      thisStat.value += ms.value;
     }
     else
     {
      ItemMagicStat newStat = new ItemMagicStat(ms.statType, ms.value);
      equipmentStats.Add(newStat);
     }
  }

  public void GetAllEquipmentStats(SlotsScript equipmentSlotsScript)
  {
    // Cleared first so repeated calls rebuild from the current items instead of adding twice: two
    // items with Strength 5 leave one Strength entry of 10.
    equipmentStats.Clear();
    UIItem[] items = equipmentSlotsScript.GetAllItems();
    if (items.Length > 0)
    {
      foreach(UIItem item in items)
      {
        if (item.stats.Count > 0)
        {
          foreach (ItemMagicStat ms in item.stats)
          {
            AddEquipmentStatToEquipmentStats(ms);
          }
        }
      }
    }
  }

  float GetEquipmentStatsStatValueByType(ItemMagicStatsType statType)
  {
    if (equipmentStats.Count == 0)
      return 0f;
    // The first match is the only one, given the merging in AddEquipmentStatToEquipmentStats; a
    // type with no equipment gives 0.
    foreach(ItemMagicStat ms in equipmentStats)
    {
      if (ms.statType == statType)
        return ms.GetStatValue();
    }
    return 0f;
  }
}
