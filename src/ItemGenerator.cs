/*
 * Builds item instances from prefabs stored under Resources. Awake loads every category into
 * prefabDictionary, reads three word lists for names, and registers the generator in DataHolder,
 * so it must run before anything asks DataHolder.Instance.itemGenerator for items. GenerateItem is
 * the main path: a chance roll, then ItemTypeToDetailedType picks a category, GetPrefabArray finds
 * its array, InstantiateRandomItemFromArray makes a random prefab from it, and for generated items
 * GenerateItemQuality and GenerateItemName set quality and name. ItemMagicStat holds one stat line
 * of an item with its value and any change made by spheres.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ItemGenerator : MonoBehaviour {

    /// <summary>
    /// Supplies the base percent for each quality roll, read by GenerateItemQuality.
    /// </summary>
    public sRandomSetup randomSetup;
    /// <summary>
    /// Scratch buffer of five adjusted chances, refilled on every quality roll; its slots map to
    /// crap, magic, rare, epic and unique.
    /// </summary>
    private float[] workQualityChance = new float[5];
    //Equipment - armor, boots, bow, gloves, helm, necklace, ring, shield, staff, sword
    //Misc
    //Special Equipment - Unique and SpecialUnique
    //Active item - Potion
    //Quest - Quest
    //Specific - MagicSphere

    //Dictionary - ItemDetailedType to prefabs loaded from Resources Folder
    public Dictionary<ItemDetailedType, GameObject[]> prefabDictionary;

    #region Item Naming Resources
    /// <summary>
    /// Word lists for names, one entry per non-empty line of their text assets; filled by
    /// LoadTextFiles.
    /// </summary>
    string[] prefix;
    string[] preAffix;
    string[] affix;
    #endregion

    #region Prefabs Arrays Holders
    /// <summary>
    /// Each array keeps the prefabs loaded from one Resources folder; the same arrays are the
    /// values of prefabDictionary.
    /// </summary>
    private GameObject[] misc;
    private GameObject[] swords;
    private GameObject[] staffs;
    private GameObject[] bows;
    private GameObject[] rings;
    private GameObject[] helms;
    private GameObject[] necklaces;
    private GameObject[] armors;
    private GameObject[] shields;
    private GameObject[] gloves;
    private GameObject[] boots;
    private GameObject[] magicSpheres;
    private GameObject[] potions;
    private GameObject[] questItems;
    private GameObject[] uniqueRandomItems;
    private GameObject[] uniqueSpecialItems;
    #endregion

    void Awake()
    {
        // The dictionary is built before the generator registers itself, so a caller that finds it
        // in DataHolder finds its prefabs loaded.
        prefabDictionary = LoadAllPrefabsToDictionary();
        LoadTextFiles();

        DataHolder.Instance.itemGenerator = this;
    }

    /// <summary>
    /// A failed roll of chance (0 to 100) gives null. A given prefab is made as it is; otherwise a
    /// random item of the type's category gets the asked quality (RANDOM rolls it with the player's
    /// magic find) and a name to match.
    /// </summary>
    public UIItem GenerateItem(GameObject prefabToSpawn, ItemType itemTypeToGenerate, ItemQuality itemQualityToGenerate, float chance)
    {
        // Random.Range with floats returns 0 to 100, so chance 0 never gives an item and chance 50
        // gives one about half the time.
        if (Random.Range(0f, 100f) >= chance)
            return null;

        // A fixed prefab is wrapped in a one-slot array so the shared instantiate path picks index
        // 0; its quality and name stay as the prefab has them.
        if (prefabToSpawn != null)
            return InstantiateRandomItemFromArray(new GameObject[] { prefabToSpawn });

        // Subtype RANDOM lets a weapon type become any of sword, staff or bow, and ItemType.RANDOM
        // any of ten equipment categories.
        UIItem item = GenerateRandomSimpleItemOfType(ItemTypeToDetailedType(itemTypeToGenerate, ItemSubType.RANDOM));
        if (item != null)
        {
            // RANDOM quality is resolved here from the player's magic find, so GenerateItemName
            // gets a concrete quality.
            item.itemQuality = itemQualityToGenerate == ItemQuality.RANDOM ? GenerateItemQuality(DataHolder.Instance.player.stats.MagicFind) : itemQualityToGenerate;
            item.itemName = GenerateItemName(item.itemName, item.itemQuality);
        }
        return item;
    }

    public GameObject[] GetPrefabArray(ItemDetailedType itemDetailedType)
    {
        // Direct categories come from the dictionary; RANDOMEQUIPMENT and RANDOMWEAPON are not
        // keys and are resolved to a fresh random array each call.
        if (prefabDictionary.ContainsKey(itemDetailedType))
            return prefabDictionary[itemDetailedType];
        else
        {

            if (itemDetailedType == ItemDetailedType.RANDOMEQUIPMENT)
                return GetRandomEquipmentArray();
            
            if (itemDetailedType == ItemDetailedType.RANDOMWEAPON)
                return GetRandomWeaponArray();
       
            if (itemDetailedType == ItemDetailedType.RANDOMUNIQUE)
                return prefabDictionary[ItemDetailedType.RANDOMUNIQUE];

            if (itemDetailedType == ItemDetailedType.SPECIALUNIQUE)
                return prefabDictionary[ItemDetailedType.SPECIALUNIQUE];

            // Any other missing type is logged and gives null, which
            // GenerateRandomSimpleItemOfType turns into a null item.
            Debug.Log("There is no " + itemDetailedType.ToString() + " in prefabDictionary!");
        }
        return null;
    }

    void LoadTextFiles()
    {
        // Paths are relative to a Resources folder and name TextAssets; each must exist, since the
        // result is used without a null check.
        TextAsset wordsText = Resources.Load("Text/ItemsPrefix") as TextAsset;
        // Splits on either line ending, so a file saved on any platform gives one word a line.
        // Empty lines are dropped.
        prefix = wordsText.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        wordsText = Resources.Load("Text/ItemsAffix") as TextAsset;
        affix = wordsText.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        wordsText = Resources.Load("Text/ItemsPreAffix") as TextAsset;
        preAffix = wordsText.text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Maps a coarse type and subtype to the key of a prefab array. Weapons use the subtype,
    /// falling back to swords; every armor subtype shares one armors array; RANDOM types roll a
    /// category.
    /// </summary>
    public ItemDetailedType ItemTypeToDetailedType(ItemType itemType, ItemSubType itemSubType)
    {
        switch (itemType)
        {
            case ItemType.misc:
                return ItemDetailedType.misc;

            case ItemType.weapon:
                switch (itemSubType)
                {
                    case ItemSubType.sword: return ItemDetailedType.swords;
                    case ItemSubType.bow: return ItemDetailedType.bows;
                    case ItemSubType.staff: return ItemDetailedType.staffs;
                    case ItemSubType.RANDOM:
                        // Integer Random.Range excludes its upper bound, so 3 gives 0, 1 or 2,
                        // each a third of the time.
                        int randomWeaponIndex = Random.Range(0, 3);
                        switch (randomWeaponIndex)
                        {
                            case 0: return ItemDetailedType.swords;
                            case 1: return ItemDetailedType.staffs;
                            case 2: return ItemDetailedType.bows;
                            default: return ItemDetailedType.swords;
                        }
                    default: return ItemDetailedType.swords;
                }

            case ItemType.armor:
                switch (itemSubType)
                {
                    case ItemSubType.heavyarmor: return ItemDetailedType.armors;
                    case ItemSubType.mediumarmor: return ItemDetailedType.armors;
                    case ItemSubType.lightarmor: return ItemDetailedType.armors;
                    default: return ItemDetailedType.armors;
                }

            case ItemType.helm:
                return ItemDetailedType.helms;
            case ItemType.gloves:
                return ItemDetailedType.gloves;
            case ItemType.boots:
                return ItemDetailedType.boots;
            case ItemType.shield:
                return ItemDetailedType.shields;
            case ItemType.ring:
                return ItemDetailedType.rings;
            case ItemType.necklace:
                return ItemDetailedType.necklaces;
            case ItemType.potion:
                return ItemDetailedType.potions;
            case ItemType.quest:
                return ItemDetailedType.questItems;
            case ItemType.magicSphere:
                return ItemDetailedType.magicSpheres;


            case ItemType.RANDOM:
                // Rolls 0 to 9, one for each of the ten equipment categories below, each a tenth
                // of the time; misc, potions, quest items and spheres are never chosen.
                int randomIndex = Random.Range(0, 10);
                switch (randomIndex)
                {
                    case 0: return ItemDetailedType.armors;
                    case 1: return ItemDetailedType.boots;
                    case 2: return ItemDetailedType.bows;
                    case 3: return ItemDetailedType.gloves;
                    case 4: return ItemDetailedType.helms;
                    case 5: return ItemDetailedType.necklaces;
                    case 6: return ItemDetailedType.rings;
                    case 7: return ItemDetailedType.shields;
                    case 8: return ItemDetailedType.staffs;
                    case 9: return ItemDetailedType.swords;
                    default: return ItemDetailedType.armors;
                }

            default:
                // Unmapped types are logged and fall back to armors, so every call returns a key.
                Debug.Log("ItemTypeToDetailedType: unknown incoming item types! Returned armors.");
                return ItemDetailedType.armors;

        }

        
    }

    /// <summary>
    /// Picks the sword, staff or bow array with equal odds, the same three that
    /// ItemTypeToDetailedType rolls for a random weapon.
    /// </summary>
    public GameObject[] GetRandomWeaponArray()
    {
        int randomIndex = Random.Range(0, 3);
        switch (randomIndex)
        {
            case 0: return prefabDictionary[ItemDetailedType.swords];
            case 1: return prefabDictionary[ItemDetailedType.staffs];
            case 2: return prefabDictionary[ItemDetailedType.bows];
            
            default: return prefabDictionary[ItemDetailedType.swords];
        }
    }

    /// <summary>
    /// Same ten categories and order as the RANDOM branch of ItemTypeToDetailedType, but returns
    /// the array itself.
    /// </summary>
    public GameObject[] GetRandomEquipmentArray()
    {
        int randomIndex = Random.Range(0, 10);
        switch (randomIndex)
        {
            case 0: return prefabDictionary[ItemDetailedType.armors];
            case 1: return prefabDictionary[ItemDetailedType.boots];
            case 2: return prefabDictionary[ItemDetailedType.bows];
            case 3: return prefabDictionary[ItemDetailedType.gloves];
            case 4: return prefabDictionary[ItemDetailedType.helms];
            case 5: return prefabDictionary[ItemDetailedType.necklaces];
            case 6: return prefabDictionary[ItemDetailedType.rings];
            case 7: return prefabDictionary[ItemDetailedType.shields];
            case 8: return prefabDictionary[ItemDetailedType.staffs];
            case 9: return prefabDictionary[ItemDetailedType.swords];
            default: return prefabDictionary[ItemDetailedType.armors];
        }
    }

    /// <summary>
    /// Makes a random prefab from the array at the origin with no rotation; the array must hold at
    /// least one prefab.
    /// </summary>
    UIItem InstantiateRandomItemFromArray(GameObject[] prefabArray)
    {
        int randomItemIndex = Random.Range(0, prefabArray.Length);

        GameObject newItemGameObject = Instantiate(prefabArray[randomItemIndex], Vector3.zero, Quaternion.identity);
        UIItem uiItem = newItemGameObject.GetComponent<UIItem>();
        // A prefab without UIItem is destroyed and null returned, so every non-null result has the
        // component. Destroy takes effect at the end of the frame, so the log below can still read
        // the name.
        if (uiItem == null)
        {
            Destroy(newItemGameObject);
            Debug.Log("FAILED TO INSTANTIATE ITEM " + newItemGameObject.name + " - THERE IS NO UIItem SCRIPT ON IT!");
            return null;
        }

        // Stores the source prefab's name, not the instance's, which Unity suffixes with (Clone).
        uiItem.prefabName = prefabArray[randomItemIndex].name;
        return uiItem;
    }

    /// <summary>
    /// Returns null when no array exists for the type, logging the type.
    /// </summary>
    public UIItem GenerateRandomSimpleItemOfType(ItemDetailedType itemDetailedType)
    {
        GameObject[] prefabArray = GetPrefabArray(itemDetailedType);
        if (prefabArray != null)
        {
            return InstantiateRandomItemFromArray(prefabArray);
        }
        else
        {
            Debug.Log("Failed to get prefab array by itemDetailedType = " + itemDetailedType.ToString());
            return null;
        }
    }

    /// <summary>
    /// Fallback used by Bag when nothing drops: one item from a random equipment category, keeping
    /// the prefab's own quality and name.
    /// </summary>
    public UIItem GenerateRandomSimpleEquipmentItem()
    {
        GameObject[] prefabArray = GetRandomEquipmentArray();
        return InstantiateRandomItemFromArray(prefabArray);
    }

    /// <summary>
    /// Loads each category folder, logs any empty one, then keys all sixteen arrays by type.
    /// RANDOMEQUIPMENT and RANDOMWEAPON get no entry; GetPrefabArray builds them on demand.
    /// </summary>
    Dictionary<ItemDetailedType, GameObject[]> LoadAllPrefabsToDictionary()
    {
        Dictionary<ItemDetailedType, GameObject[]> dict = new Dictionary<ItemDetailedType, GameObject[]>();

        misc = Resources.LoadAll<GameObject>("Misc");
        // An empty folder is logged but still added to the dictionary as an empty array.
        if (misc.Length == 0) Debug.Log("Misc loaded prefab array length = 0");

        swords = Resources.LoadAll<GameObject>("Weapon/Sword");
        if (swords.Length == 0) Debug.Log("Swords loaded prefab array length = 0");

        staffs = Resources.LoadAll<GameObject>("Weapon/Staff");
        if (staffs.Length == 0) Debug.Log("Staffs loaded prefab array length = 0");

        bows = Resources.LoadAll<GameObject>("Weapon/Bow");
        if (bows.Length == 0) Debug.Log("Bows loaded prefab array length = 0");

        rings = Resources.LoadAll<GameObject>("Ring");
        if (rings.Length == 0) Debug.Log("Rings loaded prefab array length = 0");

        helms = Resources.LoadAll<GameObject>("Helm");
        if (helms.Length == 0) Debug.Log("Helms loaded prefab array length = 0");

        necklaces = Resources.LoadAll<GameObject>("Necklace");
        if (necklaces.Length == 0) Debug.Log("Necklaces loaded prefab array length = 0");

        armors = Resources.LoadAll<GameObject>("Armor");
        if (armors.Length == 0) Debug.Log("Armors loaded prefab array length = 0");

        shields = Resources.LoadAll<GameObject>("Shield");
        if (shields.Length == 0) Debug.Log("Shields loaded prefab array length = 0");

        gloves = Resources.LoadAll<GameObject>("Gloves");
        if (gloves.Length == 0) Debug.Log("Gloves loaded prefab array length = 0");

        boots = Resources.LoadAll<GameObject>("Boots");
        if (boots.Length == 0) Debug.Log("Boots loaded prefab array length = 0");

        magicSpheres = Resources.LoadAll<GameObject>("MagicSphere");
        if (magicSpheres.Length == 0) Debug.Log("MagicSpheres loaded prefab array length = 0");

        potions = Resources.LoadAll<GameObject>("Potion");
        if (potions.Length == 0) Debug.Log("Potions loaded prefab array length = 0");

        questItems = Resources.LoadAll<GameObject>("Quest");
        if (questItems.Length == 0) Debug.Log("QuestItems loaded prefab array length = 0");

        uniqueRandomItems = Resources.LoadAll<GameObject>("UniqueRandom");
        if (uniqueRandomItems.Length == 0) Debug.Log("uniqueRandomItems loaded prefab array length = 0");

        uniqueSpecialItems = Resources.LoadAll<GameObject>("UniqueSpecial");
        if (uniqueSpecialItems.Length == 0) Debug.Log("uniqueSpecialItems loaded prefab array length = 0");



        // Dictionary.Add throws on a repeated key, so each type appears exactly once.
        dict.Add(ItemDetailedType.armors, armors);
        dict.Add(ItemDetailedType.boots, boots);
        dict.Add(ItemDetailedType.bows, bows);
        dict.Add(ItemDetailedType.gloves, gloves);
        dict.Add(ItemDetailedType.helms, helms);
        dict.Add(ItemDetailedType.magicSpheres, magicSpheres);
        dict.Add(ItemDetailedType.misc, misc);
        dict.Add(ItemDetailedType.necklaces, necklaces);
        dict.Add(ItemDetailedType.potions, potions);
        dict.Add(ItemDetailedType.questItems, questItems);
        dict.Add(ItemDetailedType.rings, rings);
        dict.Add(ItemDetailedType.shields, shields);
        dict.Add(ItemDetailedType.staffs, staffs);
        dict.Add(ItemDetailedType.swords, swords);
        dict.Add(ItemDetailedType.RANDOMUNIQUE, uniqueRandomItems);
        dict.Add(ItemDetailedType.SPECIALUNIQUE, uniqueSpecialItems);


        return dict;
    }

    /// <summary>
    /// Decorates a base name by quality: common, unique, quest and unknown values keep it, and crap
    /// prefixes "Crappy". For example, a rare "Sword" becomes "&lt;prefix&gt; Sword of
    /// &lt;affix&gt;".
    /// </summary>
    string GenerateItemName(string startName, ItemQuality itemQuality)
    {

        switch (itemQuality)
        {
            case ItemQuality.common:
                return startName;

            case ItemQuality.crap:
                return "Crappy " + startName;

            case ItemQuality.magic:
                // Magic items get either a prefix or an affix, each half the time.
                int i = Random.Range(0, 2);
                if (i == 0)
                    return prefix[Random.Range(0, prefix.Length)] + " " + startName;
                else
                    return startName + " of " + affix[Random.Range(0, affix.Length)];

            case ItemQuality.rare: return prefix[Random.Range(0, prefix.Length)] + " " + startName + " of " + affix[Random.Range(0, affix.Length)];
            // Epic names add a preAffix word before the affix, as in "<prefix> Sword of <preAffix>
            // <affix>".
            case ItemQuality.epic: return prefix[Random.Range(0, prefix.Length)] + " " + startName + " of " + preAffix[Random.Range(0, preAffix.Length)] + " " + affix[Random.Range(0, affix.Length)];

            case ItemQuality.unique:
                return startName;

            case ItemQuality.quest:
                return startName;

            case ItemQuality.RANDOM:
                // GenerateItem resolves RANDOM before naming, so this text appears only if a
                // RANDOM quality reaches here another way.
                return "GenerateItemName: RANDOM item quality";
            default:
                return startName;
        }
    }

    /// <summary>
    /// Rolls a quality on a line of adjusted chances. Magic find multiplies the four better chances
    /// by 1 + mf/100 and divides the crap chance by the same, capped at 200 so the factor is at
    /// most 3. Whatever the five don't cover of 100 is common.
    /// </summary>
    ItemQuality GenerateItemQuality(float magicFind)
    {
        //Этот кусок нужен для того, чтобы diceroll  для всех качеств работал как обычно,
        //но бонус магической находки, при достижении лимита магической находки
        //примерно больше 200, снизит шанс обычного итема (нижний)

        if (magicFind > 200) magicFind = 200;           

        // Starts at 1 because slot 0 is the crap chance, which is divided instead of multiplied
        // below.
        for (int i = 1; i < randomSetup.qualityChance.Length; i++)
        {
            workQualityChance[i] = randomSetup.qualityChance[i] * (1 + magicFind / 100f);
        }
        workQualityChance[0] = randomSetup.qualityChance[0] / (1 + magicFind / 100f);
        
       
        // For example, base chances 10, 10, 5, 2, 1 with magic find 100 become 5, 20, 10, 4, 2,
        // covering 0 to 41: a roll of 3 gives crap, 30 gives rare, and 70 passes all five and
        // gives common.
        float diceRoll = Random.Range(0f, 100f);
        float chanceLine = 0f;
        int chanceIndex = 0;

        for(int i=0; i<workQualityChance.Length; i++)
        {
            // chanceIndex moves with i, so after the loop it is the first slot whose running total
            // exceeds the roll, or 5 when none does.
            if(diceRoll < chanceLine + workQualityChance[chanceIndex])
            {
                break;
            } else
            {
                chanceLine+=workQualityChance[chanceIndex];
                chanceIndex++;
            }
        }

        switch (chanceIndex) {
            case 0: return ItemQuality.crap;
            case 1: return ItemQuality.magic;
            case 2: return ItemQuality.rare;
            case 3: return ItemQuality.epic;
            case 4: return ItemQuality.unique;
            // Index 5, reached only when the roll passes every slot, gives common.
            default: return ItemQuality.common;
        }
    }
}

/// <summary>
/// One stat line on an item. value holds the current amount; isChanged and changedByValue record
/// what spheres have added through ChangeStatBySphere.
/// </summary>
[Serializable]
public class ItemMagicStat
{
    public ItemMagicStatsType statType;
    public float value;
    public bool isChanged = false;
    public float changedByValue = 0f;

    public ItemMagicStat(ItemMagicStatsType StatType, float val)
    {
        statType = StatType;
        value = val;
    }

    public string GetNameString()
    {
 
        // Percent and flat versions of maximum health and mana share one label, so the label alone
        // does not tell them apart.
        switch (statType) {
            case ItemMagicStatsType.Strength:
                return "Strength";
            case ItemMagicStatsType.Vitality:
                return "Vitality";
            case ItemMagicStatsType.Swiftness:
                return "Swiftness";
            case ItemMagicStatsType.Agility:
                return "Agility";
            case ItemMagicStatsType.Recovery:
                return "Recovery";
            case ItemMagicStatsType.Wisdom:
                return "Wisdom";
            case ItemMagicStatsType.Damage:
                return "Damage";
            case ItemMagicStatsType.FireRate:
                return "Fire Rate";
            case ItemMagicStatsType.BulletAtOnce:
                return "Shots at Once";
            case ItemMagicStatsType.Defense:
                return "Defense";
            case ItemMagicStatsType.CriticalChance:
                return "Critical Chance";
            case ItemMagicStatsType.CriticalDamage:
                return "Critical Damage";
            case ItemMagicStatsType.ExperienceGain:
                return "Experience Gain";
            case ItemMagicStatsType.HealthRegen:
                return "Health Regeneration";
            case ItemMagicStatsType.MagicFind:
                return "Magic Find";
            case ItemMagicStatsType.ManaRegen:
                return "Mana Regeneration";
            case ItemMagicStatsType.MaximumHealth:
                return "Maximum Health";
            case ItemMagicStatsType.MaximumHealthPercent:
                return "Maximum Health";
            case ItemMagicStatsType.MaximumMana:
                return "Maximum Mana";
            case ItemMagicStatsType.MaximumManaPercent:
                return "Maximum Mana";
            case ItemMagicStatsType.MovementSpeed:
                return "Movement Speed";
            case ItemMagicStatsType.RANDOM:
                return "LOL RANDOM";
            default:
                return "Unknown Stat Type";

        }
    }

    public int GetStatValueInt()
    {
        
        // Rounds up, so 2.1 gives 3 and -2.5 gives -2; GetStatValueStringInt truncates instead, so
        // 2.9 shows as "2".
        return (int)Mathf.Ceil(value);
    }

    public float GetStatValue()
    {
        return value;
    }

    public string GetStatValueStringInt()
    {
        return ((int)value).ToString();
    }

    public string GetStatValueStringFloat()
    {
        // One decimal with a dot whatever the device locale, e.g. 2.5 gives "2.5".
        return value.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Replaces type and value but leaves isChanged and changedByValue as they are.
    /// </summary>
    public void SetStat(ItemMagicStatsType StatType, float val)
    {
        statType = StatType;
        value = val;
    }

    public void ChangeStatBySphere(float byValue)
    {
        // value and changedByValue grow together, so value minus changedByValue is the amount
        // before any sphere: 10 changed by 2 twice gives value 14 and changedByValue 4.
        value += byValue;
        isChanged = true;
        changedByValue += byValue;
    }

}
