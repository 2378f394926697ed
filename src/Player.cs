/*
 * Drives the player character in a Unity 2D scene. Awake creates the stats object and finds child
 * objects. Start then either builds a new character of a chosen class or restores one from the
 * save data held by DataHolder. From then on, Update reads input every frame for movement,
 * shooting, interaction, potions, windows and test keys, and only stores a velocity that
 * FixedUpdate applies to the Rigidbody2D. Hurt, Heal, HealMana, Cure, Poisonize and Die change the
 * shared stats and then call UpdatePlayerInterface to redraw the bars, potion counters and the
 * PlayerUI panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    public PlayerStats stats;
    /// <summary>
    /// When true, Hurt returns before any damage, camera shake or poison is applied; F4 flips it
    /// and shows or hides invulIndicator to match.
    /// </summary>
    private bool invulnerability = false;
    public GameObject invulIndicator;

    public Sprite deadPlayer;

    /// <summary>
    /// Seconds left before the next shot may fire; Update counts it down and reloads it from the
    /// weapon's FireRate stat after each shot.
    /// </summary>
    float shotPause = 0;

    /// <summary>
    /// Damage dealt by each poison tick; it is zero while not poisoned, set by Poisonize and
    /// cleared by Cure.
    /// </summary>
    float poisonDamage = 0;
    float poisonDuration = 0;
    float poisonTickTimer = 0;
    /// <summary>
    /// Poisonize starts the tick timer at 1 s and the duration at 5.1 s, so a fresh poison deals
    /// roughly one tick per second, about five ticks before Cure runs.
    /// </summary>
    const float poisonTicksTime = 1.0f;
    const float poisonMaxDuration = 5.1f;

    /// <summary>
    /// Seconds the heal particle object stays active after a heal; Heal sets it to 2 and Update
    /// hides the particles when it runs out.
    /// </summary>
    float healParticleTimer = 0;
    float manaHealParticleTimer = 0;

    /// <summary>
    /// Counts down one second; each time it expires, Update adds one second's worth of regeneration
    /// to health and mana and restarts it.
    /// </summary>
    float RegenTimer = 1.0f;

    SpriteRenderer sprite;
    Rigidbody2D rb;
    Vector2 moveVelocity;

    public Transform healthBar;
    public Transform manaBar;
    public Text fpsText;

    public PotionsDisplay healthDisplay;
    public PotionsDisplay manaDisplay;

    AudioSource audioSource;
    public AudioClip itemTakeSound;
    public AudioClip goldTakeSound;
    public AudioClip usePotionSound;

    GameObject poisonParticles;
    GameObject healParticles;
    GameObject manaHealParticles;

    public sLevelUpXP levelUpShedule;

    public SlotsScript equipmentSlots;
    public InventorySlot handWeaponSlot;
    UIItem handWeaponItem;

    public GameObject startingSword;
    public GameObject startingStaff;
    public GameObject startingBow;

    PlayerUI playerUIScript;
    /// <summary>
    /// Set when the use key reaches any Interactable; the next time the player moves, FixedUpdate
    /// closes the interacting windows and clears it.
    /// </summary>
    bool isInteracting = false;
    float shotDamage = 0;
    bool isCriticalShot = false;

    /// <summary>
    /// Creates and initialises stats and caches child objects found by name; stats must exist here
    /// because Start and MakeNewPlayer use it. Also registers this player as
    /// DataHolder.Instance.player.
    /// </summary>
    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        stats = new PlayerStats();
        stats.Initialize();

        playerUIScript = gameObject.GetComponent<PlayerUI>();
        poisonParticles = transform.Find("PoisonParticles").gameObject;
        healParticles = transform.Find("HealParticles").gameObject;
        manaHealParticles = transform.Find("ManaHealParticles").gameObject;
        sprite = transform.Find("Char").GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
        healthBar = transform.Find("HealthBar").Find("HealthBarStripe");
        manaBar = transform.Find("ManaBar").Find("ManaBarStripe");

        DataHolder.Instance.player = this;
    }

    void Start()
    {
        // With no start info, a warrior named Player is made; start modes not listed below also
        // fall back to a warrior with the given name.
        if (DataHolder.Instance.startGameModeInfo == null)
        {
            MakeNewPlayer(PlayerClass.warrior, "Player");
        }
        else
        {
            switch (DataHolder.Instance.startGameModeInfo.startMode)
            {
                case StartGameOptions.newWarrior:
                    MakeNewPlayer(PlayerClass.warrior, DataHolder.Instance.startGameModeInfo.playerName);
                    break;
                case StartGameOptions.newRogue:
                    MakeNewPlayer(PlayerClass.rogue, DataHolder.Instance.startGameModeInfo.playerName);
                    break;
                case StartGameOptions.newWizard:
                    MakeNewPlayer(PlayerClass.wizard, DataHolder.Instance.startGameModeInfo.playerName);
                    break;
                case StartGameOptions.loadGame:
                    DoLoadSavedPlayerData();
                    break;
                default:
                    MakeNewPlayer(PlayerClass.warrior, DataHolder.Instance.startGameModeInfo.playerName);
                    break;
            }
        }        
    }

    /// <summary>
    /// Builds fresh stats for the class and name, applies the skin, zeroes the poison and particle
    /// timers, hides the particles and clears poison through Cure. Last, it recomputes stats from
    /// equipment. DoLoadSavedPlayerData calls it first and then overwrites the fields.
    /// </summary>
    public void MakeNewPlayer(PlayerClass newClass, string newName)
    {
        stats.MakeNewPlayer(newClass, newName);
        SetSkin(stats.skinNumber);

        poisonDamage = 0;
        poisonDuration = 0;
        poisonTickTimer = 0;
        healParticleTimer = 0;
        manaHealParticleTimer = 0;

        healParticles.SetActive(false);
        manaHealParticles.SetActive(false);
        Cure();
        UpdatePlayerStatsAndInterface();
    }

    private void FixedUpdate()
    {
        // Update sets the velocity from input; it is zero when no key is held or the player is
        // dead, so the body stays where it is.
        if (moveVelocity != Vector2.zero)
        {
            if (isInteracting && DataHolder.Instance.windowsManager != null)
            {
                DataHolder.Instance.windowsManager.CloseAllInteractingWindows();
                isInteracting = false;
            }
            // Moves by velocity times the fixed step: at speed 3 and a 0.02 s step, the body moves
            // 0.06 units per physics tick.
            rb.MovePosition(rb.position + moveVelocity * Time.fixedDeltaTime);
        }
        
    }

    void Update()
    {
        // While paused nothing below runs, including the window and test keys.
        if (DataHolder.isPaused)
        {
            return;
        }

        // Frame rate comes from the unscaled frame time, so time scale does not affect it; a 0.016
        // s frame shows 62.
        fpsText.text = "FPS: " + ((int)(1 / Time.unscaledDeltaTime)).ToString();

        if (!stats.isDead)
        {
            Vector2 curInput = new Vector2(DataHolder.keys.GetAxisRaw("Horizontal"), DataHolder.keys.GetAxisRaw("Vertical"));
            // Raw axes are normalised so diagonal input moves no faster than straight input; (1,1)
            // becomes about (0.707,0.707) before scaling by MovementSpeed.
            moveVelocity = curInput.normalized * stats.MovementSpeed;
            // The sprite flips only on non-zero horizontal input, so it keeps its facing during
            // purely vertical movement.
            if (curInput.x < 0 && !sprite.flipX)
            {
                sprite.flipX = true;
            }
            if (curInput.x > 0 && sprite.flipX)
            {
                sprite.flipX = false;
            }

            if (shotPause > 0)
            {
                shotPause -= Time.deltaTime;
            }

            // Firing needs the left button held, the pause expired, no item being dragged and the
            // pointer off UI elements, so clicks on windows do not shoot.
            if (Input.GetMouseButton(0) && shotPause <= 0 && DataHolder.isDragging == false && !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                if (handWeaponSlot.isBusy())
                {
                    handWeaponItem = handWeaponSlot.GetSlotItem();
                    // The shot direction runs from the player to the mouse point in world space,
                    // flattened to z = 0 and normalised; the shot starts 0.3 units along it.
                    Vector3 shootDir = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    shootDir.z = 0;
                    shootDir = (shootDir - transform.position).normalized;

                    
                    
                    // The crit roll compares a value in 0..100 with CriticalChance. CriticalDamage
                    // is a percent bonus, so Damage 20 with CriticalDamage 50 gives 20 * 1.5 = 30.
                    isCriticalShot = UnityEngine.Random.Range(0, 100f) <= stats.CriticalChance;
                    shotDamage = stats.Damage;
                    if (isCriticalShot)
                    {
                        shotDamage *= 1 + (stats.CriticalDamage / 100);
                    }

                    handWeaponItem.Shoot(transform.position + shootDir * 0.3f, shootDir, shotDamage, isCriticalShot);
                    // The weapon's FireRate stat is used directly as the seconds to wait before
                    // the next shot.
                    shotPause = handWeaponItem.GetStatValueByType(ItemMagicStatsType.FireRate);
                }
                else
                {
                    DataHolder.Instance.log.Add("You have no weapon!", Color.red);
                    // Without a weapon, the message repeats at most every 0.3 s while the button
                    // is held.
                    shotPause = 0.3f;
                }
            }
            else if (!Input.GetMouseButton(0))
            {
                // Releasing the button clears the pause, so the next press fires at once
                // regardless of FireRate.
                shotPause = 0f;
            }

            if (healParticleTimer > 0)
            {
                healParticleTimer -= Time.deltaTime;
                if (healParticleTimer <= 0)
                {
                    healParticles.SetActive(false);
                    healParticleTimer = 0;
                }
            }

            if (manaHealParticleTimer > 0)
            {
                manaHealParticleTimer -= Time.deltaTime;
                if (manaHealParticleTimer <= 0)
                {
                    manaHealParticles.SetActive(false);
                    manaHealParticleTimer = 0;
                }
            }

            if (RegenTimer > 0)
            {
                RegenTimer -= Time.deltaTime;
                if (RegenTimer <= 0)
                {
                    // Regeneration is applied once per second in whole per-second amounts and
                    // clamped to 0..maximum.
                    stats.health = Mathf.Clamp(stats.health + stats.HealthRegenPerSecond, 0, stats.MaximumHealth);
                    stats.mana = Mathf.Clamp(stats.mana + stats.ManaRegenPerSecond, 0, stats.MaximumMana);
                    RegenTimer = 1.0f;
                    UpdatePlayerInterface();
                }
            }

            // Each frame decrements the tick timer. On the frame after it reaches zero,
            // poisonDamage is dealt through Hurt with poison off, so a tick cannot renew the
            // poison. When the duration runs out, Cure clears everything.
            if (stats.isPoisoned)
            {
                if (poisonDuration > 0)
                {
                    poisonDuration -= Time.deltaTime;
                    if (poisonTickTimer > 0)
                    {
                        poisonTickTimer -= Time.deltaTime;
                    }
                    else
                    {
                        Hurt(poisonDamage, false, 0);
                        poisonTickTimer = poisonTicksTime;
                    }
                }
                else
                {
                    Cure();
                }
            }

            if (Input.GetKeyDown(DataHolder.keys.useKey))
            {
                // All colliders within 0.7 units are checked. Each one carrying an Interactable is
                // told to interact, with a value that grows by 50 for each one found (0, 50,
                // 100...).
                Collider2D[] interactables = Physics2D.OverlapCircleAll(transform.position, 0.7f);
                if(interactables.Length > 0)
                {
                    float winCount = 0;
                    foreach (Collider2D interact in interactables)
                    {
                        Interactable temp = interact.GetComponent<Interactable>();
                        if(temp != null)
                        {
                            temp.Interact(winCount);
                            isInteracting = true;
                            winCount += 50;
                        }
                        
                    }
                }
            }
        }
        else
        {
            moveVelocity = Vector2.zero;
        }
        
        //debug
        if (Input.GetKeyDown(KeyCode.Z))
        {
            GameObject enemy = ObjectPooler.Instance.SpawnFromPool("GreenSlug", transform.position);
            enemy.GetComponent<Monster>().Spawn();
        }

        // F2 revives a dead player at full health, clears poison and puts back the skin sprite
        // that Die replaced.
        if (Input.GetKeyDown(KeyCode.F2))
        {
            if (stats.isDead)
            {
                stats.health = stats.MaximumHealth;
                stats.isDead = false;
                Cure();
                SetSkin(stats.skinNumber);
                UpdatePlayerInterface();
            }
        }

        // The potion keys go through the same checks as clicking the potion buttons.
        if(Input.GetKeyDown(DataHolder.keys.healKey))
        {
            ClickHealthPotion();
        }

        if(Input.GetKeyDown(DataHolder.keys.manaHealKey))
        {
            ClickManaPotion();
        }

        if(Input.GetKeyDown(DataHolder.keys.inventoryKey))
        {
            DataHolder.Instance.windowsManager.ToggleInventory();
        }
        if (Input.GetKeyDown(DataHolder.keys.playerStatsKey))
        {
            DataHolder.Instance.windowsManager.ToggleCharacterWindow();
        }

        // F1, F3, U, F4 and F5 are fixed keys, unlike the rebindable ones read from
        // DataHolder.keys.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            stats.gold += 1000;
            UpdatePlayerInterface();
        }

        if (Input.GetKeyDown(KeyCode.F3))
        {
            DataHolder.Instance.windowsManager.OpenOrCloseShop(true);
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            DataHolder.Instance.windowsManager.TogglePlayerStatsWindow();
        }

        if (Input.GetKeyDown(KeyCode.F4))
        {
            invulnerability = !invulnerability;
            invulIndicator.SetActive(invulnerability);
        }

        if(Input.GetKeyDown(KeyCode.F5))
        {
            // F5 generates a random equipment item and puts it in a free inventory slot; if none
            // is free, the item object is destroyed so it is not left in the scene.
            UIItem tempItem = DataHolder.Instance.itemGenerator.GenerateRandomSimpleEquipmentItem();
            bool didItWork = DataHolder.Instance.windowsManager.inventoryWindow.GetWindowSlotsScript().PutItemInFreeSlot(tempItem);
            if(!didItWork)
            {
                Debug.Log("FAILED TO ADD ITEM");
                Destroy(tempItem.gameObject);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
    }

    /// <summary>
    /// Applies damage unless the player is dead or invulnerable. A poisoning hit replaces the
    /// current poison only when none is active or its tick damage is at least the current one. For
    /// example, 3 replaces 2 and restarts the 5.1 s duration, while 1 is ignored.
    /// </summary>
    public void Hurt(float dmg, bool poison, float poisonDmg)
    {
        if(stats.isDead == true || invulnerability == true)
        {
            return;
        }

        DataHolder.Instance.cameraController.ShakeCamera(0.1f, 0.09f) ;

        stats.health -= dmg;

        if(poison == true)
        {
            if (stats.isPoisoned == false || poisonDmg >= poisonDamage)
            {
                Poisonize(poisonDmg);
            }
        }

        if (stats.health <= 0)
        {
            Die();
        }

        UpdatePlayerInterface();
    }

    /// <summary>
    /// Restores a percentage of maximum health, not a fixed amount: 40 with MaximumHealth 250 adds
    /// 100, capped at the maximum. Shows heal particles for 2 s and does nothing when dead.
    /// </summary>
    public void Heal(float healthPercent)
    {
        if (stats.isDead == true)
            return;

        stats.health = Mathf.Clamp(stats.health + ((stats.MaximumHealth) * (healthPercent/100)), 0, stats.MaximumHealth);
        healParticles.SetActive(true);
        healParticleTimer = 2.0f;
        UpdatePlayerInterface();
    }

    /// <summary>
    /// Works like Heal, but for mana and with its own particle timer.
    /// </summary>
    public void HealMana(float manaPercent)
    {
        if (stats.isDead == true)
            return;

        stats.mana = Mathf.Clamp(stats.mana + ((stats.MaximumMana) * (manaPercent / 100)), 0, stats.MaximumMana);
        manaHealParticles.SetActive(true);
        manaHealParticleTimer = 2.0f;
        UpdatePlayerInterface();
    }

    /// <summary>
    /// The stripe's x runs from -1 when empty to 0 when full; 30 of 120 hp gives 0.25 - 1 = -0.75.
    /// </summary>
    void SetHealthBarPos(float hp, float maxhp)
    {
        Vector3 temp = healthBar.localPosition;
        temp.x = (hp / maxhp) - 1;
        healthBar.localPosition = temp;
    }

    void SetManaBarPos(float mp, float maxmp)
    {
        Vector3 temp = manaBar.localPosition;
        temp.x = (mp / maxmp) - 1;
        manaBar.localPosition = temp;
    }

    public ulong GetXPToLevelUp()
    {
        return levelUpShedule.GetXPToLevelUp(stats.level);
    }

    /// <summary>
    /// Adds XP unless the player is dead or at DataHolder's maximum level. On reaching the current
    /// level's threshold, the threshold is subtracted and the level rises by one. With a threshold
    /// of 100, xp 90 plus 30 gives the next level and xp 20. One call raises the level at most
    /// once.
    /// </summary>
    public void GetXP(ulong monsterXp)
    {
        if (stats.isDead == true || stats.level == DataHolder.Instance.maxPlayerLevel)
            return;

        stats.xp += monsterXp;
        
        if (stats.xp >= levelUpShedule.GetXPToLevelUp(stats.level))
        {
            stats.xp -= levelUpShedule.GetXPToLevelUp(stats.level);
            stats.level += 1;
            DataHolder.Instance.log.Add("Level increased to " + stats.level + "! XP to next level is " + levelUpShedule.GetXPToLevelUp(stats.level), Color.green);
        }
        
        UpdatePlayerInterface();
    }

    /// <summary>
    /// Clears poison state and timers and restores the normal sprite colour and the red health bar.
    /// MakeNewPlayer, the F2 revival and the end of the poison duration all call it.
    /// </summary>
    void Cure()
    {
        stats.isPoisoned = false;
        sprite.color = Color.white;
        healthBar.GetComponent<SpriteRenderer>().color = Color.red;
        poisonDuration = 0;
        poisonTickTimer = 0;
        poisonDamage = 0;
        poisonParticles.SetActive(false);

        UpdatePlayerInterface();
    }

    /// <summary>
    /// Starts or restarts poison with the given tick damage, the full 5.1 s duration and 1 s to the
    /// first tick. It tints the sprite and the health bar with the same fixed colour.
    /// </summary>
    void Poisonize(float poisonDmg)
    {
        stats.isPoisoned = true;
        poisonDamage = poisonDmg;
        poisonTickTimer = poisonTicksTime;
        poisonDuration = poisonMaxDuration;
        sprite.color = new Color(0.13671875f, 0.99609375f, 0.1484375f);
        healthBar.GetComponent<SpriteRenderer>().color = sprite.color;
        poisonParticles.SetActive(true);
        UpdatePlayerInterface();
    }

    /// <summary>
    /// Forces health to exactly 0 so the bar shows empty, swaps in the dead sprite and hides all
    /// particle objects. Once isDead is set, Update skips movement, shooting, regeneration and
    /// poison ticks.
    /// </summary>
    void Die()
    {
        healParticles.SetActive(false);
        poisonParticles.SetActive(false);
        manaHealParticles.SetActive(false);

        stats.health = 0;
        sprite.sprite = deadPlayer;
        sprite.color = Color.white;
        healthBar.GetComponent<SpriteRenderer>().color = Color.red;
        stats.isDead = true;
        UpdatePlayerInterface();
    }

    /// <summary>
    /// Only potions and gold are handled and play a sound; other world item types are left where
    /// they lie.
    /// </summary>
    public void StepOnItemInWorld(WorldItem item)
    {
        switch(item.itemType)
        {
            case WorldItemType.wi_Potion:
                TakePotion(item);
                PlaySound(itemTakeSound);
                break;
            case WorldItemType.wi_Gold:
                TakeWorldGold(item);
                PlaySound(goldTakeSound);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A potion is destroyed even when the carried count is already at its maximum, so it is used
    /// up without being added. A potion with subtype none stays in the world.
    /// </summary>
    void TakePotion(WorldItem item)
    {
        switch (item.itemSubType)
        {
            case WorldItemSubType.none:
                break;
            case WorldItemSubType.wist_HealthPotion:
                if(stats.healthPotionsCount < DataHolder.Instance.maxHealthPotions)
                {
                    stats.healthPotionsCount++;
                    DataHolder.Instance.log.Add("Picked up a Health Potion.", Color.white);
                }
                Destroy(item.gameObject);
                break;
            case WorldItemSubType.wist_ManaPotion:
                if (stats.manaPotionsCount < DataHolder.Instance.maxManaPotions)
                {
                    stats.manaPotionsCount++;
                    DataHolder.Instance.log.Add("Picked up a Mana Potion.", Color.white);
                }
                Destroy(item.gameObject);
                break;
            default:
                break;
        }
        UpdatePlayerInterface();
    }

    void TakeWorldGold(WorldItem item)
    {
        // The count can still be read after Destroy because Unity removes the object at the end of
        // the frame.
        stats.gold += (ulong)item.count;
        Destroy(item.gameObject);
        DataHolder.Instance.log.Add("Picked up " + item.count + " Gold.", Color.white);
        UpdatePlayerInterface();
    }

    public void SetSkin(int num)
    {
        sprite.sprite = DataHolder.Instance.skinManager.GetSkinSprite(num);
        UpdatePlayerInterface ();
    }

    /// <summary>
    /// Raycasts the UI at a screen position through the current EventSystem and returns the first
    /// hit's GameObject, or null when nothing is under it.
    /// </summary>
    GameObject PointerRaycast(Vector2 position)
    {
        PointerEventData pointer = new PointerEventData(EventSystem.current);

        List<RaycastResult> hitObjects = new List<RaycastResult>();
        pointer.position = position;

        // Does the actual raycast
        EventSystem.current.RaycastAll(pointer, hitObjects);

        // Return the topmost UI element that we hit
        if (hitObjects.Count > 0)
        {
            return hitObjects[0].gameObject;
        }
        
        return null;
    }

    /// <summary>
    /// Uses one health potion for a 40 percent heal. It only does so when the player is alive,
    /// holds a potion and is below maximum health, so a potion is never spent at full health.
    /// </summary>
    public void ClickHealthPotion()
    {
        if (stats.isDead == false && stats.healthPotionsCount > 0 && stats.health < stats.MaximumHealth)
        {
            stats.healthPotionsCount--;
            Heal(40);
            PlaySound(usePotionSound);
        }
    }

    /// <summary>
    /// Mana counterpart of the health potion: 40 percent of maximum mana, under the same
    /// conditions.
    /// </summary>
    public void ClickManaPotion()
    {
        if (stats.isDead == false && stats.manaPotionsCount > 0 && stats.mana < stats.MaximumMana)
        {
            stats.manaPotionsCount--;
            HealMana(40);
            PlaySound(usePotionSound);
        }
    }

    /// <summary>
    /// The single AudioSource has its clip replaced, so a new sound cuts off one still playing;
    /// null clips are ignored.
    /// </summary>
    void PlaySound(AudioClip sound)
    {
        if (sound != null)
        {
            audioSource.clip = sound;
            audioSource.Play();
        }
    }

    public void DecreaseGold(uint amount)
    {
        stats.gold -= amount;
        UpdatePlayerInterface();
    }

    public void IncreaseGold(uint amount)
    {
        stats.gold += amount;
        UpdatePlayerInterface();
    }

    /// <summary>
    /// Recomputes stats from the equipment slots, then pulls health and mana down to the new
    /// maxima. Removing gear that lowers MaximumHealth from 150 to 120 drops 140 health to 120;
    /// current values are never raised here.
    /// </summary>
    public void UpdatePlayerStatsAndInterface()
    {
        Debug.Log("Updating player stats....");
        stats.GetAllEquipmentStats(equipmentSlots);
        if (stats.health > stats.MaximumHealth)
        {
            stats.health = stats.MaximumHealth;
        }
        if (stats.mana > stats.MaximumMana)
        {
            stats.mana = stats.MaximumMana;
        }
        UpdatePlayerInterface();
    }

    public void UpdatePlayerInterface()
    {
        // The labels show the keys bound to the potions.
        healthDisplay.SetPotionDisplay(stats.healthPotionsCount, DataHolder.keys.healKey.ToString());
        manaDisplay.SetPotionDisplay(stats.manaPotionsCount, DataHolder.keys.manaHealKey.ToString());
        SetHealthBarPos(stats.health, stats.MaximumHealth);
        SetManaBarPos(stats.mana, stats.MaximumMana);
        playerUIScript.SetPlayerUIValues(stats);
    }

    /// <summary>
    /// Restores inventory slots through LoadSaveManager when one is found, rebuilds a player of the
    /// saved class and name, then copies the saved fields over the fresh stats.
    /// </summary>
    public void DoLoadSavedPlayerData()
    {
        Debug.Log("Loading saved data...");
        LoadSaveManager loadSaveManager = FindObjectOfType<LoadSaveManager>();
        if (loadSaveManager != null)
        {
            loadSaveManager.RestoreSlotsFromSave();
        }
        else
        {
            Debug.Log("Can't find loadSaveManager!");
        }

        LoadSaveManager.SavedPlayerStats loadedStats = DataHolder.Instance.startGameModeInfo.savedGame.playerStats;
        MakeNewPlayer(loadedStats.playerClass, loadedStats.playerName);
        stats.attributePoints = loadedStats.attributePoints;
        stats.gold = loadedStats.gold;
        stats.healthPotionsCount = loadedStats.healthPotionsCount;
        stats.isDead = loadedStats.isDead;
        stats.level = loadedStats.level;
        stats.manaPotionsCount = loadedStats.manaPotionsCount;
        stats.playerName = loadedStats.playerName;
        stats.playerStats = loadedStats.playerStats;
        stats.skinNumber = loadedStats.skinNumber;
        SetSkin(stats.skinNumber);
        stats.xp = loadedStats.xp;
        gameObject.SetActive(true);
        
        // This first recompute includes the restored equipment, so MaximumHealth and MaximumMana
        // are final before health and mana are filled to them. The second call then shows the full
        // bars. startGameModeInfo is cleared once the save has been read.
        UpdatePlayerStatsAndInterface();
        DataHolder.Instance.startGameModeInfo = null;
        stats.health = stats.MaximumHealth;
        stats.mana = stats.MaximumMana;


        UpdatePlayerStatsAndInterface();

    }
}
