/*
 * Represents one inventory item as a UI image that the player moves between slot containers by
 * dragging, double-clicking, middle-clicking or right-clicking, and, for weapons, it fires pooled
 * bullets. Which slot holds the item is decided only by its transform parent: each move reparents
 * the item under an InventorySlot, zeroes its anchored position and refreshes the highlight of the
 * slot it left and the slot it entered. Moves that involve the equipment container recalculate
 * player stats through the shared DataHolder singleton, which also supplies the log, the windows
 * manager and the player class used by the placement rules. Initialize must run before any drag or
 * move, because it caches the Image, RectTransform and canvas that those steps use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The item expects to sit directly under an InventorySlot, which sits under a SlotsScript, which
/// sits one or two levels below a WindowScript; the lookups below walk that chain upward.
/// </summary>
public class UIItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// itemName is the text that the equip and unequip log entries show.
    /// </summary>
    [Header("Название предмета")]
    public string itemName = string.Empty;
    /// <summary>
    /// Because price is unsigned, it can never be set below zero.
    /// </summary>
    public uint price = 1;

    /// <summary>
    /// The count is shown only when isStackable is set, and drinking a stacked potion lowers it by
    /// one until the last potion is used.
    /// </summary>
    [Header("Если это стак - можно менять")]
    public int count = 1;

    /// <summary>
    /// These are scratch angles for Shoot, in degrees: directionAngle is the signed angle from this
    /// transform's right axis to the shot direction, and turnAngle is the rotation handed to each
    /// bullet.
    /// </summary>
    private float directionAngle;
    private float turnAngle;

    [Header("Можно поменять цвет спрайта")]
    public Color customColor = Color.white;
    /// <summary>
    /// This is scratch storage for RotateVector, holding the final heading in radians.
    /// </summary>
    private float calcAngle;

    [Header("Для оружия имя буллетов в Pool")]
    public float bulletTimeToLive = 0.3f;
    public float bulletSpeed = 20f;
    /// <summary>
    /// The particle and glow colours are likewise the same for every bullet; the glow colour is
    /// turned into a shared material by the bullet manager.
    /// </summary>
    public ParticleColor bulletParticles = ParticleColor.purple;
    public GlowColor bulletGlowColor = GlowColor.purple;

    [Header("Это задаёт генератор")]
    public string prefabName;

    /// <summary>
    /// The slot the item sat in when a drag began. OnEndDrag returns the item there when no drop
    /// took it, and reads its container type to decide whether stats must be recalculated.
    /// </summary>
    [HideInInspector]
    public InventorySlot originSlot;

    /// <summary>
    /// The canvas also serves as the flag for "already initialized" in Initialize, and dragging
    /// reparents the item under it.
    /// </summary>
    private Transform canvas;
    RectTransform itemRect;
    /// <summary>
    /// This is the optional child named "CountText". When that child is missing, the field stays
    /// null and RefreshCount does nothing.
    /// </summary>
    Text countText;

    [HideInInspector]
    public Image itemImage;

    /// <summary>
    /// The sprite and customColor are copied onto the Image on every Initialize call.
    /// </summary>
    public Sprite itemSOsprite;
    public ItemType itemType;
    public ItemSubType itemSubType;
    public ItemQuality itemQuality;
    public bool isStackable;
    public bool isConsumable;

    /// <summary>
    /// isSocketPossible, socketCount and busySockets together decide whether a right-click can send
    /// this item to the socket works window.
    /// </summary>
    public bool isSocketPossible;

    [Header("Если пустое - не отображается")]
    public string description;

    [Header("Можно прописывать кол-во и всё")]
    [Range(0, 3)]
    public int socketCount;

    [HideInInspector]
    public int busySockets;
    /// <summary>
    /// bulletSprite is handed to every bullet that Shoot spawns.
    /// </summary>
    public Sprite bulletSprite;

    [Header("Можно задать статы (до 12)")]
    [Header("Оружие damage, shots, firerate")]
    public List<ItemMagicStat> stats;

    /// <summary>
    /// The pooler is looked up on the first shot and kept. If the scene has none, Shoot fires
    /// nothing and logs a message.
    /// </summary>
    ObjectPooler objectPooler;

    /// <summary>
    /// Every time the item becomes active again, it reapplies its look, refreshes the highlight of
    /// its parent slot (if the parent is a slot) and refreshes the count text.
    /// </summary>
    private void OnEnable()
    {
        Initialize();
        if (transform.parent != null)
        {
            var itemSlot = transform.parent.GetComponent<InventorySlot>();
            if (itemSlot != null)
            {
                itemSlot.SetupHighLight();
            }
        }
        RefreshCount();
    }

    /// <summary>
    /// Caches components once, then applies the colour and sprite on every call.
    /// </summary>
    public void Initialize()
    {
        // The cache is filled only while canvas is unset, so GameObject.Find for an active object
        // named "Canvas" runs once per item rather than on every enable.
        if (canvas == null)
        {
            itemImage = GetComponent<Image>();
            canvas = GameObject.Find("Canvas").transform;
            itemRect = GetComponent<RectTransform>();
            var countTransf = transform.Find("CountText");
            if (countTransf != null)
            {
                countText = countTransf.GetComponent<Text>();
            }
        }

        // These are applied on every call, so changes to customColor or itemSOsprite show up the
        // next time the item is enabled or initialized.
        itemImage.color = customColor;
        itemImage.sprite = itemSOsprite;
    }

    /// <summary>
    /// For example, a stackable item with count 5 shows "5", while a non-stackable item hides the
    /// text even when count is above 1.
    /// </summary>
    public void RefreshCount()
    {
        if (countText != null)
        {
            if (isStackable)
            {
                countText.text = count.ToString();
                countText.gameObject.SetActive(true);
            }
            else
            {
                countText.gameObject.SetActive(false);
            }
        }
    }

    #region CheckStatAndValue

    /// <summary>
    /// True when any entry in stats has the given type.
    /// </summary>
    public bool HasStat(ItemMagicStatsType statType)
    {
        return stats.Find(s => s.statType == statType) != null;
    }

    /// <summary>
    /// Returns the first matching entry's value, or 0 when the item has no such stat. Shoot relies
    /// on this, so a weapon without a BulletAtOnce stat fires one bullet.
    /// </summary>
    public float GetStatValueByType(ItemMagicStatsType statType)
    {
        var stat = stats.Find(s => s.statType == statType);
        if (stat != null)
        {
            return stat.GetStatValue();
        }
        else
        {
            return 0f;
        }

    }

    /// <summary>
    /// Merges a stat into the list. If the type already exists, the flag chooses between adding and
    /// replacing; for example, an existing value of 5 given 3 becomes 8 when adding and 3 when
    /// setting. An unknown type is appended as a new entry, and a null list is created first.
    /// </summary>
    public void AddStat(ItemMagicStat statToAdd, bool trueToAddValueFalseToSetValue)
    {
        if (stats == null)
        {
            stats = new List<ItemMagicStat>();
        }
        var stat = stats.Find(s => s.statType == statToAdd.statType);

        if (stat != null) //чтобы не было дапликации - меняем то что есть
        {
            if (trueToAddValueFalseToSetValue) //добавить
            {
                stat.value += statToAdd.value;
            }
            else //заменить
            {
                stat.value = statToAdd.value;
            }
        }
        else
        {
            // A fresh entry is built from the incoming type and value, rather than inserting the
            // caller's statToAdd object into the list.
            var magicStat = new ItemMagicStat(statToAdd.statType, statToAdd.value);
            stats.Add(magicStat);
        }
    }

    /// <summary>
    /// Removes only the first entry of the given type and returns at once; when the item has no
    /// such stat, nothing changes.
    /// </summary>
    public void RemoveStat(ItemMagicStatsType statType)
    {
        if (HasStat(statType))
        {
            for (int i = 0; i < stats.Count; i++)
            {
                if (stats[i].statType == statType)
                {
                    stats.RemoveAt(i);
                    return;
                };
            }
        }
    }
    #endregion

    #region CheckSlotTypeCanBePlaced
    /// <summary>
    /// Returns whether this item may be placed in a slot of the given type. Slots that only display
    /// or produce results take nothing, and unknown slot types are logged and refused.
    /// </summary>
    public bool CanPutInSlotType(InventorySlotType slotType)
    {
        switch (slotType)
        {
            case InventorySlotType.none:
                return false;
            case InventorySlotType.playerInventorySlot:
                return true;
            case InventorySlotType.bagSlot:
                return true;
            case InventorySlotType.shopSlot:
                // Shops accept any item except quest items; the shared stash further down uses the
                // same rule.
                return itemType != ItemType.quest;
            case InventorySlotType.stashSlot:
                return true;
            case InventorySlotType.weaponSlot:
                // A weapon fits the weapon slot only when its subtype matches the player's class:
                // a staff for a wizard, a sword for a warrior, a bow for a rogue. For example, a
                // bow held by a warrior returns false. ThisItemFromInventoryToEquipment repeats
                // the same rule.
                if (itemType == ItemType.weapon && itemSubType == ItemSubType.staff && DataHolder.Instance.player.stats.playerClass == PlayerClass.wizard)
                {
                    return true;
                }
                if (itemType == ItemType.weapon && itemSubType == ItemSubType.sword && DataHolder.Instance.player.stats.playerClass == PlayerClass.warrior)
                {
                    return true;
                }
                if (itemType == ItemType.weapon && itemSubType == ItemSubType.bow && DataHolder.Instance.player.stats.playerClass == PlayerClass.rogue)
                {
                    return true;
                }
                return false;
            case InventorySlotType.armorSlot:
                return itemType == ItemType.armor;
            case InventorySlotType.helmSlot:
                return itemType == ItemType.helm;
            case InventorySlotType.glovesSlot:
                return itemType == ItemType.gloves;
            case InventorySlotType.bootsSlot:
                return itemType == ItemType.boots;
            case InventorySlotType.shieldSlot:
                return itemType == ItemType.shield;
            case InventorySlotType.ringSlot:
                return itemType == ItemType.ring;
            case InventorySlotType.necklaceSlot:
                return itemType == ItemType.necklace;
            case InventorySlotType.craftResultSlot:
                return false;
            case InventorySlotType.socketWorksSlot:
                // Any item type with at least one socket is accepted here, whatever its
                // busySockets value.
                return socketCount > 0;
            case InventorySlotType.putMagicSphereSlot:
                return itemType == ItemType.magicSphere;
            case InventorySlotType.showMagicSphereSlot:
                return false;
            case InventorySlotType.enchantSlot:
                return false;
            case InventorySlotType.enchantWithSlot:
                return false;
            case InventorySlotType.equipmentSlotsScript:
                return false;
            case InventorySlotType.sharedStashSlot:
                return itemType != ItemType.quest;
            default:
                // Enum values not listed above are logged in magenta and refused.
                DataHolder.Instance.log.Add(slotType.ToString() + " is unknown in UIItem.CanPutInSlotType", Color.magenta);
                return false;
        }
    }
    #endregion

    #region GetMethods
    /// <summary>
    /// Returns none when the item has no parent or the parent is not a slot, as happens while the
    /// item is being dragged under the canvas.
    /// </summary>
    public InventorySlotType GetItemSlotType()
    {
        if (this.transform.parent != null)
        {
            InventorySlot thisSlot = this.transform.parent.GetComponent<InventorySlot>();
            if (thisSlot != null)
            {
                return thisSlot.slotType;
            }
            else
            {
                return InventorySlotType.none;
            }
        }
        else
        {
            return InventorySlotType.none;
        }
    }

    /// <summary>
    /// Returns null when the item has no parent or the parent is not a slot, for example during a
    /// drag.
    /// </summary>
    public InventorySlot GetItemSlot()
    {
        if (transform.parent != null)
        {
            return transform.parent.GetComponent<InventorySlot>();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Walks up from the slot to its SlotsScript and then to a WindowScript one or two levels above
    /// it. Returns null when the slot or the SlotsScript is missing, and expects the item to have a
    /// parent.
    /// </summary>
    public WindowScript GetItemWindowScript()
    {
        InventorySlot itemSlot = this.transform.parent.GetComponent<InventorySlot>();
        if (itemSlot != null)
        {
            SlotsScript itemSlotsScript = itemSlot.transform.parent.GetComponent<SlotsScript>();
            if (itemSlotsScript != null)
            {
                var windowsScript = itemSlotsScript.transform.parent.GetComponent<WindowScript>();
                if (windowsScript == null)
                {
                    windowsScript = itemSlotsScript.transform.parent.parent.GetComponent<WindowScript>();
                }
                return windowsScript;
            }
        }
        return null;
    }
    #endregion

    #region PointerEvents
    /// <summary>
    /// Records the origin slot before the item leaves it, because the item's parent changes to the
    /// canvas a few lines below.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        originSlot = transform.parent.GetComponent<InventorySlot>();
        SlotsScript origSlotsScript = originSlot.transform.parent.GetComponent<SlotsScript>();

        // Reparenting to the canvas takes the item out of its slot, so the stats recalculation and
        // the highlight refresh that follow both see the origin slot as empty.
        this.transform.SetParent(canvas);

        if (origSlotsScript.slotsType == InventorySlotType.equipmentSlotsScript) //СНИМАЕМ ЭКИПИРОВКУ
        {
            DataHolder.Instance.player.UpdatePlayerStatsAndInterface();
        }
        originSlot.SetupHighLight();
        // Turning raycastTarget off lets pointer raycasts pass through the dragged image to the
        // slot underneath, which can then receive the drop.
        itemImage.raycastTarget = false;
        // While this static flag is set, middle-click and right-click actions are ignored.
        DataHolder.isDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Each drag event sets the item's position straight to the pointer's screen position.
        transform.position = Input.mousePosition;
    }

    /// <summary>
    /// Finishes a drag. The item is either already reparented by whatever received the drop, or it
    /// is returned to its origin slot here.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        itemImage.raycastTarget = true;

        // If the item is still a child of the canvas, nothing took the drop, so it goes back to
        // the slot it came from. The false argument keeps its local values, and the anchored
        // position is zeroed just below.
        if (transform.parent == canvas)
        {
            if (originSlot != null)
            {
                this.transform.SetParent(originSlot.transform, false);
                originSlot.SetupHighLight();
            }
            else
            {
                Debug.Log("No originSlot for item!");
            }
        }

        // Zeroing the anchored position centres the item in whichever slot now holds it.
        itemRect.anchoredPosition = Vector2.zero;
        // The owning window is brought to the front and the put-down sound plays only when the
        // item ended inside a window.
        var windowScript = GetItemWindowScript();
        if (windowScript != null)
        {
            windowScript.transform.SetAsLastSibling();
            DataHolder.Instance.windowsManager.PlayPutItemSound();
        }
        // Wherever the drag of a worn piece ends, back in its slot (returned or dropped on it) or
        // elsewhere, the stats are recalculated from what is worn now, as OnBeginDrag did.
        if (originSlot.GetThisSlotParentSlotsScript().slotsType == InventorySlotType.equipmentSlotsScript)
        {
            DataHolder.Instance.player.UpdatePlayerStatsAndInterface();
        }
        // Clearing the flag re-enables middle-click and right-click actions.
        DataHolder.isDragging = false;
    }

    /// <summary>
    /// Routes clicks on the item. A left double-click equips the item or drinks a potion, a
    /// middle-click offers to destroy it, and a right-click moves it between the inventory and
    /// other open windows.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        var windowScript = GetItemWindowScript();
        if (windowScript != null)
        {
            windowScript.transform.SetAsLastSibling();
        }

        InventorySlotType slotType = GetItemSlotType();
        InventorySlot itemSlot = GetItemSlot();

        // The SlotsScript of the current slot decides where a right-click sends the item and
        // whether a middle-click may destroy it.
        SlotsScript itemSlotsScript = itemSlot.transform.parent.GetComponent<SlotsScript>();

        // A left double-click acts only in the player inventory; in any other container it is
        // consumed and does nothing.
        if (eventData.button == PointerEventData.InputButton.Left && eventData.clickCount == 2)
        {
            if (slotType == InventorySlotType.playerInventorySlot)
            {
                ThisItemFromInventoryToEquipment();
                DataHolder.Instance.windowsManager.HideToolTip();
                Debug.Log("Doubleclick item in inventory");
            }
            return;
        }

        // The first click of a double-click arrives with clickCount 1, and a left single-click
        // only logs, so it does not trigger a second action.
        if (eventData.clickCount == 1)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Debug.Log("LEFT click");
            }

            if (eventData.button == PointerEventData.InputButton.Middle)
            {
                if (DataHolder.isDragging)
                {
                    return;
                }
                else
                {
                    Debug.Log("MIDDLE click");
                    // Destroying is offered only for items in the player inventory or a stash;
                    // middle-clicks in other containers are ignored.
                    if (itemSlotsScript.slotsType == InventorySlotType.playerInventorySlot || itemSlotsScript.slotsType == InventorySlotType.stashSlot)
                    {
                        DataHolder.Instance.windowsManager.OpenDestroyItemDialog(this, "Destroy item?");
                    }
                }
            }

            if (eventData.button == PointerEventData.InputButton.Right)
            {
                if (DataHolder.isDragging)
                {
                    return;
                }
                else
                {

                    // Items outside the inventory are pulled into it, and items in the inventory
                    // are pushed to whichever other window is open.
                    if (itemSlotsScript.slotsType != InventorySlotType.playerInventorySlot)
                    {
                        ThisItemFromAnySlotsToInventory();

                    }
                    else
                    {
                        ThisItemFromInventoryToAnySlots();
                    }
                    DataHolder.Instance.windowsManager.HideToolTip();
                    Debug.Log("RIGHT click " + itemSlotsScript.slotsType.ToString());
                }
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering shows this item's tooltip, and leaving hides it again.
        DataHolder.Instance.windowsManager.ShowToolTip(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        DataHolder.Instance.windowsManager.HideToolTip();
    }
    #endregion

    #region PutThingsLogic
    /// <summary>
    /// Moves the item from any container into the first free inventory slot. A shop purchase
    /// completes only if the shop accepts it, and unequipping also recalculates stats and writes a
    /// log line.
    /// </summary>
    private void ThisItemFromAnySlotsToInventory()
    {
        SlotsScript invenSlots = DataHolder.Instance.windowsManager.inventoryWindow.GetWindowSlotsScript();

        InventorySlot thisItemSlot = GetItemSlot();
        // An item already in the inventory stays where it is.
        if (thisItemSlot.GetThisSlotParentSlotsScript().slotsType == InventorySlotType.playerInventorySlot)
        {
            return;
        }

        if (invenSlots != null && thisItemSlot != null)
        {
            // A full inventory logs a red message and leaves the item in place.
            if (!invenSlots.isFull())
            {
                InventorySlot newSlot = invenSlots.GetFreeSlot();
                if (newSlot != null)
                {
                    if (thisItemSlot.GetThisSlotParentSlotsScript().slotsType == InventorySlotType.shopSlot)
                    {
                        // The item moves only when BuyItem returns true; a refused purchase leaves
                        // it in the shop.
                        if (thisItemSlot.GetThisSlotParentSlotsScript().BuyItem(this))
                        {
                            PutThisItemFromSlotToAnotherSlot(thisItemSlot, newSlot); //покупка
                        }
                    }
                    else if (thisItemSlot.GetThisSlotParentSlotsScript().slotsType == InventorySlotType.equipmentSlotsScript) //ПЕРЕНОС С ЭКИПИРОВКИ
                    {
                        // The item is reparented before the stats are recalculated, so the
                        // recalculation no longer counts it as worn.
                        PutThisItemFromSlotToAnotherSlot(thisItemSlot, newSlot);
                        DataHolder.Instance.windowsManager.PlayPutItemSound();
                        DataHolder.Instance.player.UpdatePlayerStatsAndInterface();
                        DataHolder.Instance.log.Add("Unequipped " + itemName, Color.green);
                    }

                    else
                    {
                        PutThisItemFromSlotToAnotherSlot(thisItemSlot, newSlot); //обычный перенос
                        DataHolder.Instance.windowsManager.PlayPutItemSound();
                    }
                }
            }
            else
            {
                DataHolder.Instance.log.Add("Inventory is full!", Color.red);
            }
        }
    }

    /// <summary>
    /// Sends an inventory item to the other open windows in a fixed priority: first bag with room,
    /// first stash, first shared stash, socket works, equipment, then shop. The first target that
    /// takes the item ends the search. When the inventory is the only open window, the item is
    /// equipped or drunk instead.
    /// </summary>
    private void ThisItemFromInventoryToAnySlots()
    {
        Debug.Log("from inventory");
        InventorySlot thisItemSlot = GetItemSlot();
        List<SlotsScript> openedWindowsSlots = DataHolder.Instance.windowsManager.GetOpenedWindowsSlots();
        // When exactly one window is open, it is treated as the inventory, so the right-click acts
        // like a double-click.
        if (thisItemSlot.GetThisSlotParentSlotsScript().slotsType == InventorySlotType.playerInventorySlot && openedWindowsSlots.Count == 1)
        {
            Debug.Log("inventory ONLY opened window");
            ThisItemFromInventoryToEquipment();
            DataHolder.Instance.windowsManager.HideToolTip();
        }
        else
        {
            if (openedWindowsSlots.Count > 1)
            {
                foreach (var item in openedWindowsSlots)
                {
                    Debug.Log(item.slotsType.ToString());
                }
                // Only the first bag that is not full is used; a full bag is skipped in favour of
                // the next one.
                var slots = GetSlotsByType(openedWindowsSlots, InventorySlotType.bagSlot); //если есть мешок - перенос туда
                if (slots.Count > 0)
                {
                    Debug.Log("Открытых мешков: " + slots.Count);
                    int bagIndex = -1;
                    for (int i = 0; i < slots.Count; i++)
                    {
                        if (!slots[i].isFull())
                        {
                            bagIndex = i;
                            break;
                        }
                    }

                    if (bagIndex > -1)
                    {
                        InventorySlot newSlot = slots[bagIndex].GetFreeSlot();
                        if (newSlot != null)
                        {
                            PutThisItemFromSlotToAnotherSlot(thisItemSlot, newSlot);
                            DataHolder.Instance.windowsManager.PlayPutItemSound();
                            return;
                        }
                    }
                }

                // Only the first stash in the list is tried. If it has no free slot, GetFreeSlot
                // gives null and the search continues with the next kind of window.
                slots = GetSlotsByType(openedWindowsSlots, InventorySlotType.stashSlot); //если есть сундук (все сразу в первый, даже если остался в мешке) - перенос туда                
                if (slots.Count > 0)
                {
                    InventorySlot newSlot = slots[0].GetFreeSlot();
                    if (newSlot != null)
                    {
                        PutThisItemFromSlotToAnotherSlot(thisItemSlot, newSlot);
                        DataHolder.Instance.windowsManager.PlayPutItemSound();
                        return;
                    }
                }

                slots = GetSlotsByType(openedWindowsSlots, InventorySlotType.sharedStashSlot); //если есть сундук (все сразу в первый, даже если остался в мешке) - перенос туда
                // Quest items skip the shared stash and fall through to the later targets.
                if (slots.Count > 0 && itemType != ItemType.quest)
                {
                    InventorySlot newSlot = slots[0].GetFreeSlot();
                    if (newSlot != null)
                    {
                        PutThisItemFromSlotToAnotherSlot(thisItemSlot, newSlot);
                        DataHolder.Instance.windowsManager.PlayPutItemSound();
                        return;
                    }
                }

                slots = GetSlotsByType(openedWindowsSlots, InventorySlotType.enchantSlot); //если есть верстак
                if (slots.Count > 0)
                {
                    Debug.Log("ENCHANT NOT IMPLEMENTED YET");
                    InventorySlot newSlot = slots[0].GetFreeSlot();
                    if (newSlot != null)
                    {
                        return;

                    }
                }

                slots = GetSlotsByType(openedWindowsSlots, InventorySlotType.enchantWithSlot); //если есть верстак
                if (slots.Count > 0)
                {
                    Debug.Log("ENCHANT NOT IMPLEMENTED");
                    InventorySlot newSlot = slots[0].GetFreeSlot();
                    if (newSlot != null)
                    {
                        return;
                    }
                }


                // In the socket works window, slots[0] holds the socketed item and slots[1] holds
                // the magic sphere. A sphere goes to slots[1]; equippable gear with a free socket
                // goes to slots[0].
                slots = GetSlotsByType(openedWindowsSlots, InventorySlotType.socketWorksSlot); //если НЕ полностью заполнен - перенос туда
                if (slots.Count > 0)
                {
                    // Eligible items are those with sockets enabled and at least one free socket,
                    // or any magic sphere. For example, with socketCount 1 and busySockets 1 the
                    // item falls through to the equipment and shop checks.
                    if ((isSocketPossible && socketCount > 0 && busySockets < socketCount) || itemType == ItemType.magicSphere)
                    {
                        if (itemType == ItemType.armor || itemType == ItemType.boots || itemType == ItemType.gloves || itemType == ItemType.helm || itemType == ItemType.necklace || itemType == ItemType.ring || itemType == ItemType.shield || itemType == ItemType.weapon || itemType == ItemType.magicSphere)
                        {
                            if (itemType == ItemType.magicSphere)
                            {
                                // If the sphere slot is occupied, the two items swap: the current
                                // sphere moves into the inventory slot this item came from.
                                if (slots[0].slots[1].isBusy())
                                {

                                    UIItem itemFromSocketSlot = slots[0].slots[1].GetSlotItem();
                                    this.transform.SetParent(slots[0].slots[1].transform);
                                    itemFromSocketSlot.transform.SetParent(thisItemSlot.transform);
                                    itemRect.anchoredPosition = Vector2.zero;
                                    itemFromSocketSlot.itemRect.anchoredPosition = Vector2.zero;
                                    thisItemSlot.SetupHighLight();
                                    slots[0].slots[1].SetupHighLight();
                                    DataHolder.Instance.windowsManager.PlayPutItemSound();
                                    return;
                                }
                                else
                                {
                                    PutThisItemFromSlotToAnotherSlot(thisItemSlot, slots[0].slots[1]);
                                    DataHolder.Instance.windowsManager.PlayPutItemSound();
                                    return;
                                }

                            }
                            else
                            {
                                // If the item slot is occupied, the two items swap in the same
                                // way, and the item already there goes back to this item's
                                // inventory slot.
                                if (slots[0].slots[0].isBusy())
                                {

                                    UIItem itemFromSocketSlot = slots[0].slots[0].GetSlotItem();
                                    this.transform.SetParent(slots[0].slots[0].transform);
                                    itemFromSocketSlot.transform.SetParent(thisItemSlot.transform);
                                    itemRect.anchoredPosition = Vector2.zero;
                                    itemFromSocketSlot.itemRect.anchoredPosition = Vector2.zero;
                                    thisItemSlot.SetupHighLight();
                                    slots[0].slots[0].SetupHighLight();
                                    DataHolder.Instance.windowsManager.PlayPutItemSound();
                                    return;
                                }
                                else
                                {
                                    PutThisItemFromSlotToAnotherSlot(thisItemSlot, slots[0].slots[0]);
                                    DataHolder.Instance.windowsManager.PlayPutItemSound();
                                    return;
                                }

                            }

                        }
                    }
                }

                // When an equipment window is open, the search ends here even if the item cannot
                // be equipped.
                slots = GetSlotsByType(openedWindowsSlots, InventorySlotType.equipmentSlotsScript); //если есть действующая экипировка (уже добавлены слоты для оружия)
                if (slots.Count > 0)
                {
                    ThisItemFromInventoryToEquipment();
                    return;
                }

                slots = GetSlotsByType(openedWindowsSlots, InventorySlotType.shopSlot); //ЕСТЬ ЛАВКА
                if (slots.Count > 0 && itemType != ItemType.quest)
                {
                    // The sale happens before a free shop slot is looked for. If the shop has no
                    // free slot, the item's object is destroyed rather than left in the inventory.
                    slots[0].SellItem(this); //Продаём, потом ищем куда перенести
                    InventorySlot newSlot = slots[0].GetFreeSlot();
                    if (newSlot != null)
                    {
                        PutThisItemFromSlotToAnotherSlot(thisItemSlot, newSlot);
                        return;
                    }
                    else
                    {
                        //удаляем всё что не перенесли
                        DataHolder.Instance.windowsManager.HideToolTip();
                        Destroy(this.gameObject);
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Equips this item, or drinks it when it is a potion. The target slot comes from the player's
    /// equipment container by item type; an occupied slot swaps its item back into this item's
    /// inventory slot.
    /// </summary>
    private void ThisItemFromInventoryToEquipment()
    {

        if (itemType == ItemType.potion) //Если зелье инвентаря - выпиваем
        {
            UseThisItemAsPotion();
            return;
        }

        SlotsScript equipmentSlots = DataHolder.Instance.player.equipmentSlots; //Переносится обычный предмет
        InventorySlot thisItemSlot = GetItemSlot();

        if (equipmentSlots != null)
        {
            // When the equipment container has no slot for this item type, nothing happens and
            // nothing is logged.
            var itemSlot = equipmentSlots.GetSlotForItemType(itemType);
            if (itemSlot != null)
            {
                Debug.Log("Found slot for item " + this.itemType.ToString() + " - " + itemSlot.slotType.ToString());

                if (itemType == ItemType.weapon)
                {
                    // Uses the same class rule as CanPutInSlotType; a weapon for another class is
                    // left in the inventory without a message.
                    bool canEquip = (itemSubType == ItemSubType.bow && DataHolder.Instance.player.stats.playerClass == PlayerClass.rogue)
                        || (itemSubType == ItemSubType.staff && DataHolder.Instance.player.stats.playerClass == PlayerClass.wizard)
                        || (itemSubType == ItemSubType.sword && DataHolder.Instance.player.stats.playerClass == PlayerClass.warrior);
                    if (!canEquip)
                    {
                        return;
                    }
                }

                // Swapping puts the worn item into the inventory slot that this item came from, so
                // neither item is lost.
                if (itemSlot.isBusy())
                {
                    UIItem itemFromEquipment = itemSlot.GetSlotItem();

                    this.transform.SetParent(itemSlot.transform);
                    itemFromEquipment.transform.SetParent(thisItemSlot.transform);

                    this.itemRect.anchoredPosition = Vector2.zero;
                    itemFromEquipment.itemRect.anchoredPosition = Vector2.zero;

                    thisItemSlot.SetupHighLight();
                    itemSlot.SetupHighLight();
                }
                else
                {
                    PutThisItemFromSlotToAnotherSlot(thisItemSlot, itemSlot);
                }    
                // Stats are recalculated after both the swap path and the plain move, once the
                // item sits in the equipment slot.
                DataHolder.Instance.player.UpdatePlayerStatsAndInterface();
                DataHolder.Instance.windowsManager.PlayPutItemSound();
                DataHolder.Instance.log.Add("Equipped " + itemName, Color.green);
            }
        }
    }

    /// <summary>
    /// Applies every stat of the potion to the player and logs each one, then uses up one potion. A
    /// potion with no stats does nothing and stays in place.
    /// </summary>
    private void UseThisItemAsPotion()
    {
        Debug.Log("Use as potion");
        if (itemType == ItemType.potion && stats.Count > 0)
        {
            //применяем значения к игроку
            foreach (var stat in stats)
            {
                DataHolder.Instance.player.stats.AddValueToPlayerStat(stat.statType, stat.value);
                // The logged amount is rounded down; for example, a value of 12.7 is logged as
                // "increased by 12".
                DataHolder.Instance.log.Add(stat.GetNameString() + " increased by " + Mathf.Floor(stat.value).ToString(), Color.green);
            }

            // A stack loses one potion; only the last one takes the item away.
            if (count > 1)
            {
                count--;
                RefreshCount();
                DataHolder.Instance.player.UpdatePlayerStatsAndInterface();
                return;
            }

            //а потом удаляем зелье
            InventorySlot itemSlot = GetItemSlot();
            // The item is detached before the slot refresh because Destroy takes effect only at
            // the end of the frame. Detaching first lets the slot be refreshed without this item
            // among its children.
            transform.SetParent(null);
            itemSlot.SetupHighLight();
            DataHolder.Instance.player.UpdatePlayerStatsAndInterface();
            DataHolder.Instance.windowsManager.HideToolTip();
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Moves the item into slotToPlace and centres it there. The source slot is refreshed only
    /// after the item has left it, so each slot is refreshed in its final state.
    /// </summary>
    private void PutThisItemFromSlotToAnotherSlot(InventorySlot slotToRemoveFrom, InventorySlot slotToPlace)
    {
        this.transform.SetParent(slotToPlace.transform);

        slotToRemoveFrom.SetupHighLight();
        this.itemRect.anchoredPosition = Vector2.zero;

        slotToPlace.SetupHighLight(); //обновляем - иначе всё ломается после повторного взятия
    }

    /// <summary>
    /// Keeps only the containers of the requested type, in the order GetOpenedWindowsSlots returned
    /// them, so "first" in the transfer code follows that order. An empty input gives an empty
    /// list.
    /// </summary>
    private List<SlotsScript> GetSlotsByType(List<SlotsScript> openedWindowsSlots, InventorySlotType slotsType)
    {
        List<SlotsScript> resultSlotsList = new List<SlotsScript>();
        if (openedWindowsSlots.Count == 0)
        {
            return resultSlotsList;
        }
        foreach (var slots in openedWindowsSlots)
        {
            if (slots.slotsType == slotsType)
            {
                resultSlotsList.Add(slots);
            }
        }
        return resultSlotsList;
    }
    #endregion

    /// <summary>
    /// Detaches the item before refreshing its slot, for the same deferred-Destroy reason as with
    /// potions. It also works when the item has no slot.
    /// </summary>
    public void DestroyThisItem()
    {
        InventorySlot itemSlot = GetItemSlot();
        this.transform.SetParent(null);
        if (itemSlot != null)
        {
            itemSlot.SetupHighLight();
        }
        Destroy(this.gameObject);
    }

    #region Callbacks

    bool ExampleFunctionForCallBack(bool dlgResult)
    {
        Debug.Log("returned: " + dlgResult.ToString() + " - " + itemName);
        return true;
    }
    #endregion


    /// <summary>
    /// Fires this weapon's bullets from pos toward direction, with one to five bullets fanned
    /// symmetrically around the aim. Each offset bullet gets its own heading and its own turn
    /// angle. A non-weapon only logs.
    /// </summary>
    public void Shoot(Vector3 pos, Vector3 direction, float finalDamage, bool isCritical)
    {
        if (itemType == ItemType.weapon)
        {
            if (objectPooler == null)
            {
                objectPooler = GameObject.FindObjectOfType<ObjectPooler>();
            }

            if (objectPooler != null)
            {
                // The centre bullets reuse this turnAngle computed from direction. Each offset
                // bullet recomputes turnAngle from its own rotated heading, so its sprite points
                // along its own path.
                directionAngle = Vector3.SignedAngle(transform.right, direction, transform.forward);
                turnAngle = -Vector3.SignedAngle(transform.up, direction, transform.forward);

                GameObject newBullet;
                BulletNew bullet;
                Vector3 tempDirection;
                // The stat value is truncated to an int; for example, 3.9 gives 3, and a missing
                // stat gives 0, which falls to the single-bullet default.
                switch ((int)GetStatValueByType(ItemMagicStatsType.BulletAtOnce))
                {
                    // Two bullets at plus and minus 4 degrees, with none straight ahead.
                    case 2:
                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, 4f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        // Every bullet receives the glow material for bulletGlowColor as its
                        // shared material.
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);

                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, -4f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);
                        break;
                    // Three bullets: one along direction and two at plus and minus 8 degrees,
                    // spanning 16 degrees.
                    case 3:
                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        bullet.Setup(bulletSprite, bulletParticles, direction, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);

                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, 8f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);

                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, -8f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);
                        break;
                    // Four bullets at plus and minus 4 and plus and minus 12 degrees, with none
                    // straight ahead.
                    case 4:
                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, 12f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);

                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, 4f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);

                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, -4f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);

                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, -12f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);
                        break;
                    // Five bullets: one straight ahead, two at plus and minus 8 degrees and two at
                    // plus and minus 16 degrees.
                    case 5:
                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        bullet.Setup(bulletSprite, bulletParticles, direction, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);

                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, 16f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);



                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, 8f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);

                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, -8f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);


                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        tempDirection = RotateVector(directionAngle, -16f);
                        turnAngle = -Vector3.SignedAngle(transform.up, tempDirection, transform.forward);
                        bullet.Setup(bulletSprite, bulletParticles, tempDirection, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);
                        break;
                    // Values of 0 or 1, negative values and anything from 6 up all fire a single
                    // bullet along direction.
                    default:
                        newBullet = ObjectPooler.Instance.SpawnFromPool("PlayerBullet", pos);
                        bullet = newBullet.GetComponent<BulletNew>();
                        bullet.Setup(bulletSprite, bulletParticles, direction, turnAngle, bulletSpeed, bulletTimeToLive, false, 0f, 0f, finalDamage, isCritical, DataHolder.Instance.player.gameObject);
                        bullet.spriteRenderer.sharedMaterial = DataHolder.Instance.bulletManager.GetGlowMaterial(bulletGlowColor);
                        break;
                }





            }
            else
            {
                Debug.Log("ObjectPooler not found!");
            }
        }
        else
        {
            Debug.Log("Calling Shoot method on " + itemType.ToString());
        }
    }

    /// <summary>
    /// Returns a unit vector in the XY plane at directionAngle plus rotateAngle degrees, measured
    /// from the world X axis, with z set to 0. For example, 30 plus 4 gives 34 degrees, which is
    /// about (0.829, 0.559, 0).
    /// </summary>
    private Vector3 RotateVector(float directionAngle, float rotateAngle)
    {
        // Degrees are converted to radians, as Mathf.Cos and Mathf.Sin expect.
        calcAngle = Mathf.Deg2Rad * (directionAngle + rotateAngle);
        return new Vector3(Mathf.Cos(calcAngle), Mathf.Sin(calcAngle));
    }
}
