// RANDOM means "roll one" wherever a type, subtype, quality or stat is asked for.

public enum ItemType
{
    RANDOM,
    misc,
    weapon,
    armor,
    helm,
    gloves,
    boots,
    shield,
    ring,
    necklace,
    potion,
    quest,
    magicSphere
}

public enum ItemSubType
{
    sword,
    bow,
    staff,
    heavyarmor,
    mediumarmor,
    lightarmor,
    RANDOM
}

public enum ItemQuality
{
    common,
    crap,
    magic,
    rare,
    epic,
    unique,
    quest,
    RANDOM
}

// Prefab categories of ItemGenerator; the upper-case ones are rolled or special groups.
public enum ItemDetailedType
{
    misc,
    swords,
    staffs,
    bows,
    rings,
    helms,
    necklaces,
    armors,
    shields,
    gloves,
    boots,
    magicSpheres,
    potions,
    questItems,
    RANDOMUNIQUE,
    SPECIALUNIQUE,
    RANDOMEQUIPMENT,
    RANDOMWEAPON
}

public enum ItemMagicStatsType
{
    Strength,
    Vitality,
    Swiftness,
    Agility,
    Recovery,
    Wisdom,
    Damage,
    FireRate,
    BulletAtOnce,
    Defense,
    RANDOM,
    CriticalDamage,
    CriticalChance,
    MaximumHealth,
    MaximumMana,
    MaximumHealthPercent,
    MaximumManaPercent,
    HealthRegen,
    ManaRegen,
    MovementSpeed,
    ExperienceGain,
    MagicFind
}

// none must stay first: SlotsScript reads it as "never set".
public enum InventorySlotType
{
    none,
    playerInventorySlot,
    bagSlot,
    shopSlot,
    stashSlot,
    sharedStashSlot,
    equipmentSlotsScript,
    weaponSlot,
    armorSlot,
    helmSlot,
    glovesSlot,
    bootsSlot,
    shieldSlot,
    ringSlot,
    necklaceSlot,
    craftResultSlot,
    socketWorksSlot,
    putMagicSphereSlot,
    showMagicSphereSlot,
    enchantSlot,
    enchantWithSlot
}

// Same order as the class buttons of the new game menu (0, 1, 2).
public enum PlayerClass
{
    warrior,
    wizard,
    rogue
}

public enum StartGameOptions
{
    newWarrior,
    newWizard,
    newRogue,
    loadGame
}

public enum GameDifficulty
{
    normal
}

// ParticleManager's particle arrays are indexed in this order.
public enum ParticleColor
{
    blue,
    cyan,
    green,
    purple,
    red,
    yellow
}

// BulletManager's materials are indexed in this order.
public enum GlowColor
{
    blue,
    cyan,
    green,
    purple,
    red,
    yellow
}

public enum ParticleSys
{
    splash,
    sparkle
}

public enum WorldItemType
{
    wi_Potion,
    wi_Gold
}

public enum WorldItemSubType
{
    none,
    wist_HealthPotion,
    wist_ManaPotion
}
