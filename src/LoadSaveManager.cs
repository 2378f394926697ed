/*
 * Reads and writes saves under DataHolder.savesPath. Each character has a folder named after the
 * player, holding Stash, Equipment and Inventory .save files with one JSON SavedItem per line,
 * plus Player.save with one JSON SavedPlayerStats. The shared stash and its gold sit at the top
 * level. Saving turns UIItems and PlayerStats into the nested serializable classes. Loading
 * reverses this, instantiating baseItemPrefab per item and putting it in its stored slot index.
 * All text uses Encoding.Unicode, so reads and writes must agree on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class LoadSaveManager : MonoBehaviour
{
    public GameObject baseItemPrefab;
    public Text sharedStashText;
    [HideInInspector]
    public List<Sprite> itemSprites;

    private void Awake()
    {
        // FindObjectsOfType includes this object, so a count above one means another manager
        // exists. The object is then destroyed before it can overwrite DataHolder's reference.
        LoadSaveManager[] objs = FindObjectsOfType<LoadSaveManager>();
        if (objs.Length > 1)
        {
            Destroy(gameObject);
            return;
        }

        // Every sprite under the Resources path SpriteSheet/items is loaded here; saved
        // itemSpriteName values are matched against this list when items are rebuilt.
        Sprite[] itemSpritesArray = Resources.LoadAll<Sprite>("SpriteSheet/items");
        itemSprites = new List<Sprite>();
        itemSprites.AddRange(itemSpritesArray);

        DataHolder.Instance.loadSaveManager = this;
    }

    /// <summary>
    /// Requires startGameModeInfo.savedGame to be set, as LoadGameMenu.SetActiveSavedGame does.
    /// </summary>
    public void RestoreSlotsFromSave()
    {
        Debug.Log("Restoring slots from save " + DataHolder.Instance.startGameModeInfo.savedGame.playerStats.playerName);
        LoadAllSlots();
    }

    private void LoadAllSlots()
    {
        Debug.Log("Loading saved game " + DataHolder.Instance.startGameModeInfo.savedGame.playerStats.playerName);
        // Fills the windows from the lists already read by LoadSavedGame rather than reading the
        // files again.
        LoadSlotsFromSavedSlots(DataHolder.Instance.windowsManager.stashWindow.GetWindowSlotsScript(), DataHolder.Instance.startGameModeInfo.savedGame.stash);
        Debug.Log("stash done");
        LoadSlotsFromSavedSlots(DataHolder.Instance.windowsManager.characterWindow.GetWindowSlotsScript(), DataHolder.Instance.startGameModeInfo.savedGame.equipment);
        Debug.Log("equipment done");
        LoadSlotsFromSavedSlots(DataHolder.Instance.windowsManager.inventoryWindow.GetWindowSlotsScript(), DataHolder.Instance.startGameModeInfo.savedGame.inventory);
        Debug.Log("inventory done");
    }

    /// <summary>
    /// dirName is a folder name relative to savesPath. A missing or unreadable file in any of the
    /// four parts yields null, so incomplete folders never reach the menu.
    /// </summary>
    public SavedGame LoadSavedGame(string dirName)
    {
        SavedGame newSavedGame = new SavedGame();
        newSavedGame.equipment = LoadSlots(dirName, "Equipment");
        newSavedGame.inventory = LoadSlots(dirName, "Inventory");
        newSavedGame.stash = LoadSlots(dirName, "Stash");
        newSavedGame.playerStats = LoadSavedPlayerStats(dirName);

        LongAndString time = GetFileModifiedDateTime(DataHolder.savesPath + "/" + dirName + "/Player.save");
        // If reading the time fails, lastWriteBin stays 0 and the save sorts after all timed ones.
        if (time != null)
        {
            newSavedGame.lastWriteBin = time.lastWriteBin;
            newSavedGame.lastWriteString = time.lastWriteString;
        }

        if (newSavedGame.equipment != null && newSavedGame.inventory != null && newSavedGame.stash != null && newSavedGame.playerStats != null)
        {
            return newSavedGame;
        }

        return null;
    }

    public List<SavedGame> GetAllSavedGames()
    {
        List<string> dirList = GetAllSaveDirectories();
        List<SavedGame> savedGameList = new List<SavedGame>();

        foreach (string dirName in dirList)
        {
            SavedGame sg = LoadSavedGame(dirName);

            if (sg != null)
            {
                savedGameList.Add(sg);
            }
        }
        // Comparing b to a sorts in descending order, so the largest lastWriteBin, the latest
        // write, comes first.
        savedGameList.Sort((a, b) => b.lastWriteBin.CompareTo(a.lastWriteBin));
        return savedGameList;
    }

    public bool SaveGame()
    {
        if (SaveCharAndSlots(DataHolder.Instance.player))
        {
            // A garbage collection runs on both outcomes.
            GC.Collect();
            return true;
        }
        GC.Collect();
        return false;
    }

    public bool SaveSharedStash()
    {
        // An empty dirName puts SharedStash.save directly in savesPath. The gold file is written
        // only after the slots were saved.
        if (SaveSlots(DataHolder.Instance.windowsManager.sharedStashWindow.GetWindowSlotsScript(), string.Empty, "SharedStash"))
        {
            try
            {
                GoldSaveClass goldSave = new GoldSaveClass();
                goldSave.sharedStashGold = DataHolder.SharedStashGold;
                string json = JsonUtility.ToJson(goldSave);
                File.WriteAllText(DataHolder.savesPath + "/" + "SharedGold.save", json, Encoding.Unicode);
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return false;
            }
            return true;
        }

        return false;
    }

    public bool LoadSharedStash()
    {
        // Gold is read only after the slots have loaded. A gold failure returns false even though
        // the shared stash slots are already filled.
        if (LoadSlots(DataHolder.Instance.windowsManager.sharedStashWindow.GetWindowSlotsScript(), string.Empty, "SharedStash"))
        {
            GoldSaveClass goldSave = null;
            try
            {
                string json = File.ReadAllText(DataHolder.savesPath + "/" + "SharedGold.save", Encoding.Unicode);
                goldSave = JsonUtility.FromJson<GoldSaveClass>(json);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                return false;
            }
            if (goldSave != null)
            {
                sharedStashText.text = goldSave.sharedStashGold.ToString();
                DataHolder.SharedStashGold = goldSave.sharedStashGold;
                return true;
            }
            return false;
        }

        return false;
    }

    private List<string> GetAllSaveDirectories()
    {
        List<string> dirNamesList = new List<string>();
        try
        {
            // Only the immediate subfolders of savesPath are listed, one per character.
            string[] dirNames = Directory.GetDirectories(DataHolder.savesPath, "*", SearchOption.TopDirectoryOnly);

            char[] charsToRemove = new char[] { '/', '\\' };
            foreach (string dirName in dirNames)
            {
                // Keeps the last path segment, splitting on both separators; for example
                // "saves/Hero" gives "Hero".
                string[] words = dirName.Split(charsToRemove, StringSplitOptions.RemoveEmptyEntries);
                dirNamesList.Add(words[words.Length - 1]);
            }
        }
        catch (Exception e)
        {
            // On any error the names gathered so far are returned, possibly none.
            Debug.Log(e);
        }
        return dirNamesList;
    }

    public bool LoadCharAndSlots(string playerName)
    {
        // The && chain stops at the first failing file; windows loaded before it keep their new
        // items.
        if (LoadSlots(DataHolder.Instance.windowsManager.stashWindow.GetWindowSlotsScript(), playerName, "Stash") &&
            LoadSlots(DataHolder.Instance.windowsManager.characterWindow.GetWindowSlotsScript(), playerName, "Equipment") &&
            LoadSlots(DataHolder.Instance.windowsManager.inventoryWindow.GetWindowSlotsScript(), playerName, "Inventory"))
        {
            return true;
        }
        return false;
    }

    public bool SaveCharAndSlots(Player player)
    {
        // Player.save is written only after all three slot files succeed, into the folder named
        // player.stats.playerName.
        if (SaveSlots(DataHolder.Instance.windowsManager.stashWindow.GetWindowSlotsScript(), player.stats.playerName, "Stash") &&
            SaveSlots(DataHolder.Instance.windowsManager.characterWindow.GetWindowSlotsScript(), player.stats.playerName, "Equipment") &&
            SaveSlots(DataHolder.Instance.windowsManager.inventoryWindow.GetWindowSlotsScript(), player.stats.playerName, "Inventory"))
        {
            Debug.Log("Saving " + player.stats.playerName);
            if (SavePlayerStats(player,player.stats.playerName))
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// slotChildIndex is stored so loading can put the item back in the same slot. Sprites are
    /// stored by name, and a missing bullet sprite becomes an empty string.
    /// </summary>
    private SavedItem ItemToSavedItem(UIItem item, int slotChildIndex)
    {
        SavedItem newItem = new SavedItem();
        newItem.busySockets = item.busySockets;
        newItem.count = item.count;
        newItem.customColor = item.customColor;
        newItem.description = item.description;
        newItem.isConsumable = item.isConsumable;
        newItem.isSocketsPossible = item.isSocketPossible;
        newItem.isStackable = item.isStackable;
        newItem.itemName = item.itemName;
        newItem.itemQuality = item.itemQuality;
        newItem.itemSpriteName = item.itemImage.sprite.name;
        newItem.itemSubType = item.itemSubType;
        newItem.itemType = item.itemType;
        newItem.bulletParticles = item.bulletParticles;
        newItem.bulletGlowColor = item.bulletGlowColor;
        newItem.bulletSpeed = item.bulletSpeed;
        newItem.bulletSpriteName = item.bulletSprite != null ? item.bulletSprite.name : string.Empty;
        newItem.bulletTimeToLive = item.bulletTimeToLive;
        newItem.price = item.price;
        newItem.slotNumber = slotChildIndex;
        newItem.socketCount = item.socketCount;
        newItem.stats = item.stats;
        return newItem;
    }

    /// <summary>
    /// The prefab is instantiated and the fields are copied back. The item sprite is looked up by
    /// name in itemSprites and the bullet sprite through bulletManager.
    /// </summary>
    private UIItem SavedItemToItem(SavedItem savedItem)
    {
        GameObject itemGameObject = Instantiate(baseItemPrefab, Vector3.zero, Quaternion.identity);
        UIItem item = itemGameObject.GetComponent<UIItem>();

        item.busySockets = savedItem.busySockets;
        item.count = savedItem.count;
        item.customColor = savedItem.customColor;
        item.description = savedItem.description;
        item.isConsumable = savedItem.isConsumable;
        item.isSocketPossible = savedItem.isSocketsPossible;
        item.isStackable = savedItem.isStackable;
        item.itemName = savedItem.itemName;
        item.itemQuality = savedItem.itemQuality;
        item.itemSOsprite = FindSpriteByNameInArray(savedItem.itemSpriteName);
        item.itemSubType = savedItem.itemSubType;
        item.itemType = savedItem.itemType;
        item.bulletParticles = savedItem.bulletParticles;
        item.bulletGlowColor = savedItem.bulletGlowColor;
        item.bulletSpeed = savedItem.bulletSpeed;
        item.bulletSprite = DataHolder.Instance.bulletManager.GetSpriteByName(savedItem.bulletSpriteName);
        item.bulletTimeToLive = savedItem.bulletTimeToLive;
        item.price = savedItem.price;
        item.socketCount = savedItem.socketCount;
        item.stats = savedItem.stats;

        // For a non-stackable item the prefab's first child is destroyed before Initialize and
        // RefreshCount run.
        if (!item.isStackable && item.transform.childCount > 0)
        {
            Destroy(item.transform.GetChild(0).gameObject);
        }

        item.Initialize();
        item.RefreshCount();

        return item;
    }

    private Sprite FindSpriteByNameInArray(string spriteName)
    {
        // List.Find returns the first sprite with that name, or null when none matches.
        return itemSprites.Find(sprite => sprite.name == spriteName);
    }

    public string ItemToJson(UIItem item, int slotNumber)
    {
        SavedItem savedItem = ItemToSavedItem(item, slotNumber);
        return JsonUtility.ToJson(savedItem);
    }

    public UIItem JSONToItem(string json)
    {
        SavedItem savedItem = JsonUtility.FromJson<SavedItem>(json);
        return SavedItemToItem(savedItem);
    }

    private List<string> SlotsToJsonList(SlotsScript slots)
    {
        List<string> json = new List<string>();

        // Walks every child index of the slots transform. Empty slots are skipped, so the stored
        // slotNumber alone keeps each item in place.
        for (int i = 0; i < slots.transform.childCount; i++)
        {
            UIItem item = slots.GetItemInSlotNumber(i);

            if (item != null)
            {
                json.Add(ItemToJson(item, i));
            }
        }
        return json;
    }

    public bool SaveSlots(SlotsScript slots, string dirName, string fileName)
    {
        List<string> json = SlotsToJsonList(slots);
        string jsonToFile = string.Empty;

        // Entries are joined with Environment.NewLine. With no items the file is written empty,
        // and loading it later yields zero items.
        if (json.Count > 0)
        {
            for (int i = 0; i < json.Count; i++)
            {
                jsonToFile += json[i] + Environment.NewLine;
            }
        }

        try
        {
            if (!Directory.Exists(DataHolder.savesPath))
            {
                Directory.CreateDirectory(DataHolder.savesPath);
            }
            string dir = string.Empty;
            // An empty dirName writes at the top of savesPath; otherwise the subfolder is created
            // when missing.
            if (dirName != string.Empty)
            {
                if (!Directory.Exists(DataHolder.savesPath + "/" + dirName))
                {
                    Directory.CreateDirectory(DataHolder.savesPath + "/" + dirName);
                }
                dir = dirName + "/";
            }

            File.WriteAllText(DataHolder.savesPath + "/" + dir + fileName + ".save", jsonToFile, Encoding.Unicode);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            // Any IO or serialization error is logged and reported as false.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns null for a missing or unreadable file and an empty list for an empty file; blank
    /// lines are skipped. This overload does not touch any window.
    /// </summary>
    public List<SavedItem> LoadSlots(string dirName, string fileName)
    {
        string dir = string.Empty;
        if (dirName != string.Empty)
        {
            dir = dirName + "/";
        }
        if (!File.Exists(DataHolder.savesPath + "/" + dir + fileName + ".save"))
        {
            Debug.Log("File /Saves/" + dir + fileName + ".save does not exists!");
            return null;
        }

        List<SavedItem> items = new List<SavedItem>();

        try
        {
            string[] jsons = File.ReadAllLines(DataHolder.savesPath + "/" + dir + fileName + ".save", Encoding.Unicode);

            if (jsons.Length > 0)
            {
                for (int i = 0; i < jsons.Length; i++)
                {
                    if (jsons[i] != string.Empty)
                    {
                        items.Add(JsonUtility.FromJson<SavedItem>(jsons[i]));
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return null;
        }

        return items;
    }

    /// <summary>
    /// Parses the file fully before clearing the slots, so a read or parse error leaves the window
    /// as it was. An error while placing items can leave it partly filled.
    /// </summary>
    public bool LoadSlots(SlotsScript slots, string dirName, string fileName)
    {
        string dir = string.Empty;
        if (dirName != string.Empty)
        {
            dir = dirName + "/";
        }
        if (!File.Exists(DataHolder.savesPath + "/" + dir + fileName + ".save"))
        {
            Debug.Log("File /Saves/" + dir + fileName + ".save does not exists!");
            return false;
        }

        try
        {
            string[] jsons = File.ReadAllLines(DataHolder.savesPath + "/" + dir + fileName + ".save", Encoding.Unicode);
            List<SavedItem> items = new List<SavedItem>();

            if (jsons.Length > 0)
            {
                for (int i = 0; i < jsons.Length; i++)
                {
                    if (jsons[i] != string.Empty)
                    {
                        items.Add(JsonUtility.FromJson<SavedItem>(jsons[i]));
                    }
                }
            }

            slots.ClearAllSlots();
            if (items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    // slotNumber indexes slots.slots directly, and the result of PutItemInSlot is
                    // ignored.
                    if (slots.slots[items[i].slotNumber].PutItemInSlot(SavedItemToItem(items[i])))
                    {

                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return false;
        }

        return true;
    }

    public void LoadSlotsFromSavedSlots(SlotsScript slots, List<SavedItem> savedItems)
    {
        if (slots != null)
        {
            // The slots are cleared before the null check, so a null item list leaves the window
            // empty.
            slots.ClearAllSlots();

            if (savedItems != null)
            {
                if (savedItems.Count > 0)
                {
                    for (int i = 0; i < savedItems.Count; i++)
                    {
                        if (slots.slots[savedItems[i].slotNumber].PutItemInSlot(SavedItemToItem(savedItems[i])))
                        {

                        }
                    }
                }
            }
            else
            {
                Debug.Log("LoadSlotsFromSavedSlots: Saved items are null!");
            }
        }
        else
        {
            Debug.Log("LoadSlotsFromSavedSlots: Slots are null!");
        }
    }

    private SavedPlayerStats PlayerStatsToSavedPlayerStats(PlayerStats playerStats)
    {
        SavedPlayerStats newSavedPlayerStats = new SavedPlayerStats();

        newSavedPlayerStats.attributePoints = playerStats.attributePoints;
        newSavedPlayerStats.gold = playerStats.gold;
        newSavedPlayerStats.healthPotionsCount = playerStats.healthPotionsCount;
        newSavedPlayerStats.isDead = playerStats.isDead;
        newSavedPlayerStats.level = playerStats.level;
        newSavedPlayerStats.manaPotionsCount = playerStats.manaPotionsCount;
        newSavedPlayerStats.playerClass = playerStats.playerClass;
        newSavedPlayerStats.playerName = playerStats.playerName;
        newSavedPlayerStats.playerStats = playerStats.playerStats;
        newSavedPlayerStats.skinNumber = playerStats.skinNumber;
        newSavedPlayerStats.xp = playerStats.xp;

        return newSavedPlayerStats;
    }

    /// <summary>
    /// Creates savesPath and savesPath/dirName when missing, then writes the stats JSON as
    /// Player.save.
    /// </summary>
    public bool SavePlayerStats(Player player, string dirName)
    {
        SavedPlayerStats newSavedPS = PlayerStatsToSavedPlayerStats(player.stats);

        try
        {
            string json = JsonUtility.ToJson(newSavedPS);

            if (!Directory.Exists(DataHolder.savesPath))
            {
                Directory.CreateDirectory(DataHolder.savesPath);
            }
            if (!Directory.Exists(DataHolder.savesPath + "/" + dirName))
            {
                Directory.CreateDirectory(DataHolder.savesPath + "/" + dirName);
            }

            File.WriteAllText(DataHolder.savesPath + "/" + dirName + "/" + "Player.save", json, Encoding.Unicode);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns null when Player.save is missing or cannot be read or parsed.
    /// </summary>
    private SavedPlayerStats LoadSavedPlayerStats(string dirName)
    {
        if (!File.Exists(DataHolder.savesPath + "/" + dirName + "/" + "Player.save"))
        {
            Debug.Log("File /Saves/" + dirName + "/Player.save does not exists!");
            return null;
        }

        SavedPlayerStats savedPlayerStats = null;

        try
        {
            string json = File.ReadAllText(DataHolder.savesPath + "/" + dirName + "/Player.save", Encoding.Unicode);
            savedPlayerStats = JsonUtility.FromJson<SavedPlayerStats>(json);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return null;
        }
        return savedPlayerStats;
    }

    public LongAndString GetFileModifiedDateTime(string pathToFile)
    {
        try
        {
            FileInfo fileInfo = new FileInfo(pathToFile);

            LongAndString lw = new LongAndString();
            // The display string uses the current culture's short date and short time; ToBinary
            // gives the number used for sorting.
            lw.lastWriteString = fileInfo.LastWriteTime.ToShortDateString() + " " + fileInfo.LastWriteTime.ToShortTimeString();
            lw.lastWriteBin = fileInfo.LastWriteTime.ToBinary();

            return lw;
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Flat JsonUtility form of an item; slotNumber is the index of the item's slot in its window.
    /// </summary>
    [Serializable]
    public class SavedItem
    {
        // main params
        public int slotNumber;
        public string itemName;
        public string itemSpriteName;
        public ItemType itemType;
        public ItemSubType itemSubType;
        public ItemQuality itemQuality;
        public bool isStackable;
        public bool isConsumable;
        public bool isSocketsPossible;
        public uint price;
        public int count;
        public string description;
        public int socketCount;
        public int busySockets;
        public Color customColor;

        // weapon params
        public float bulletTimeToLive;
        public float bulletSpeed;
        public ParticleColor bulletParticles;
        public GlowColor bulletGlowColor;
        public string bulletSpriteName;

        // items magic stats value
        public List<ItemMagicStat> stats;
    }

    [Serializable]
    public class SavedPlayerStats
    {
        // player's
        public int level;
        public string playerName;
        public PlayerClass playerClass;
        public int skinNumber;
        public ulong xp;
        public int attributePoints;
        public ulong gold; // ulong != uint!!!
        public bool isDead;
        public int healthPotionsCount;
        public int manaPotionsCount;
        public List<ItemMagicStat> playerStats;
    }

    /// <summary>
    /// One character's save as listed by the menu; lastWriteBin and lastWriteString come from
    /// Player.save's modification time.
    /// </summary>
    [Serializable]
    public class SavedGame
    {
        public long lastWriteBin;
        public string lastWriteString;
        public List<SavedItem> equipment;
        public List<SavedItem> inventory;
        public List<SavedItem> stash;
        public SavedPlayerStats playerStats;
    }

    [Serializable]
    public class SavedSharedStash
    {
        public List<SavedItem> sharedStash;
        public ulong sharedGold;
    }

    /// <summary>
    /// JsonUtility serializes an object's fields, so the shared gold is wrapped in this class.
    /// </summary>
    [Serializable]
    public class GoldSaveClass
    {
        public ulong sharedStashGold;
    }

    /// <summary>
    /// Carries the two forms of a file time from GetFileModifiedDateTime into SavedGame.
    /// </summary>
    public class LongAndString
    {
        public long lastWriteBin;
        public string lastWriteString;
    }
}
