/*
 * Writes a player's stats into the Unity UI text fields and three sliders. Whole-number stats are
 * rounded down with Mathf.Floor, and rates and percentages are formatted to one decimal place. The
 * experience-to-level-up text and the XP bar read from DataHolder.Instance.player, and both are
 * skipped when it is null. The class enum is turned into a display name by a switch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class PlayerUI : MonoBehaviour {
  /// <summary>
  /// Each Text and Slider here is dereferenced unconditionally in SetPlayerUIValues, so an
  /// unassigned one throws when that method runs.
  /// </summary>
  public Text strengthText;
  public Text vitalityText;
  public Text agilityText;
  public Text wisdomText;
  public Text recoveryText;
  public Text swiftnessText;
  public Text levelText;
  public Text classText;
  public Text pointsText;
  public Text xpText;
  public Text xpToLevelUpText;
  public Text damageText;
  public Text damagePerSecondText; 
  public Text criticalDamageText; 
  public Text criticalChanceText; 
  public Text shotPerSecondText; 
  public Text shotsAtOnceText;
  public Text defenseText;
  public Text maximumHealthText;
  public Text maxHealthPercentText;
  public Text maximumManaText; 
  public Text maxManaPercentText;
  public Text healthRegenText;
  public Text manaRegenText;
  public Text movementSpeedText;
  public Text experienceGainText; 
  public Text magicFindText;
  public Text goldInventoryText;

  public Slider xpBar;
  public Slider mainHealthBar;
  public Slider mainManaBar;

  /// <summary>
  /// Fills the stats panel and bars from stats; call it again after any change, since nothing
  /// updates on its own.
  /// </summary>
  public void SetPlayerUIValues(PlayerStats stats)
  {
    /* Attributes */
    strengthText.text = Mathf.Floor(stats.Strength).ToString();
    // Floor truncates toward negative infinity, so a Vitality of 12.9 shows as "12" rather than
    // "13".
    vitalityText.text = Mathf.Floor(stats.Vitality).ToString();
    agilityText.text = Mathf.Floor(stats.Agility).ToString();
    wisdomText.text = Mathf.Floor(stats.Wisdom).ToString();
    recoveryText.text = Mathf.Floor(stats.Recovery).ToString();
    swiftnessText.text = Mathf.Floor(stats.Swiftness).ToString();
    levelText.text = "Level: " + stats.level.ToString();
    classText.text = GetClassString(stats.playerClass);
    pointsText.text = "Attribute Points: " + stats.AttributePoints.ToString();
    xpText.text = "Experience: " + stats.xp.ToString();
    // When no player is held, the "To LevelUp" text keeps whatever it showed before, and so does
    // the XP bar further down.
    if (DataHolder.Instance.player != null)
      xpToLevelUpText.text = "To LevelUp: " + DataHolder.Instance.player.GetXPToLevelUp();
    /* Offense */
    damageText.text = Mathf.Floor(stats.Damage).ToString();
    // Shown as per-shot DPS times the number of projectiles per shot, not their product.
    damagePerSecondText.text = Mathf.Floor(stats.DamagePerSecond).ToString() + " x " + Mathf.Floor(stats.ShotsAtOnce).ToString();
    // Invariant culture keeps the decimal point the same whatever the system locale.
    shotPerSecondText.text = stats.ShotsPerSecond.ToString("F1", CultureInfo.InvariantCulture);
    // "F1" rounds to one decimal, so a CriticalChance of 7.26 becomes "7.3%".
    criticalChanceText.text = stats.CriticalChance.ToString("F1", CultureInfo.InvariantCulture) + "%";
    criticalDamageText.text = "+" + stats.CriticalDamage.ToString("F1", CultureInfo.InvariantCulture) + "%";
    /* Defense */
    healthRegenText.text = Mathf.Floor(stats.HealthRegen).ToString();
    manaRegenText.text = Mathf.Floor(stats.ManaRegen).ToString();
    movementSpeedText.text = stats.MovementSpeed.ToString("F1", CultureInfo.InvariantCulture);
    magicFindText.text = stats.MagicFind.ToString("F1", CultureInfo.InvariantCulture);
    experienceGainText.text = "+" + stats.ExperienceGain.ToString("F1", CultureInfo.InvariantCulture) + "%";
    defenseText.text = Mathf.Floor(stats.Defense).ToString();
    maximumHealthText.text = Mathf.Floor(stats.MaximumHealth).ToString();
    maxHealthPercentText.text = "+" + stats.MaximumHealthPercent.ToString("F1", CultureInfo.InvariantCulture) + "%";
    maximumManaText.text = Mathf.Floor(stats.MaximumMana).ToString();
    maxManaPercentText.text = "+" + stats.MaximumManaPercent.ToString("F1", CultureInfo.InvariantCulture) + "%";
    /* Inventory */
    goldInventoryText.text = stats.gold.ToString();
    /* Bars */
    if (DataHolder.Instance.player != null)
      xpBar.SetPosition(stats.xp, DataHolder.Instance.player.GetXPToLevelUp());
    // Each bar is given its current value and its maximum, both taken from stats. The XP bar
    // instead takes its maximum from the held player.
    mainHealthBar.SetPosition(stats.health, stats.MaximumHealth);
    mainManaBar.SetPosition(stats.mana, stats.MaximumMana);
  }

  string GetClassString(PlayerClass cls)
  {
    // Any PlayerClass value not matched below falls to the default and shows "Unknown".
    switch (cls)
    {
      case PlayerClass.warrior: return "Warrior";
      case PlayerClass.rogue: return "Rogue";
      case PlayerClass.wizard: return "Wizard";
      default: return "Unknown";
    }
  }

}
