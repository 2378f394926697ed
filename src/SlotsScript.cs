/*
 * Groups the InventorySlot children of one container and answers queries about them. Initialize
 * gathers the slots and pushes the container's slotsType down to each one, except that equipment
 * and socketWorks slots keep their own types; it then prepares every slot's highlight. Other code
 * uses GetFreeSlot and isFull to place items, and BuyItem and SellItem to move gold through
 * DataHolder.Instance.player with a sound and a log line. Occupancy here follows the slot
 * convention that a second child is an item.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotsScript : MonoBehaviour
{
    [Header("Это чтобы вид слота менять")]
    public Sprite warriorWeaponSlot;
    public Sprite rogueWeaponSlot;
    public Sprite wizardWeaponSlot;

    public InventorySlot[] slots;

    public InventorySlotType slotsType;

    private void Start()
    {
        // Skips setup when the slots were filled in the inspector or by an earlier Initialize
        // call.
        if(slots == null || slots.Length == 0)
        {
            Initialize();
        }
    }

    public void Initialize()
    {
        // Collects the InventorySlot components below this object in hierarchy order, which is the
        // order GetFreeSlot scans.
        slots = gameObject.GetComponentsInChildren<InventorySlot>();
        
        if (slotsType == InventorySlotType.none)
        {
            Debug.Log("Slots type is wrong in " + transform.parent.parent.name + " check SlotScript settings in Slots child there.");
        }
        else
        {
            // Equipment and socketWorks containers keep each slot's own type, because OnDrop and
            // GetSlotForItemType tell those slots apart by it.
            if(slotsType != InventorySlotType.equipmentSlotsScript && slotsType != InventorySlotType.socketWorksSlot)
            {
                SetupSlotsType();
            }
        }

        InitializeSlots();
    }

    private void InitializeSlots()
    {
        foreach (InventorySlot s in slots)
        {
            s.Initialize();
        }
    }

    private void OnEnable()
    {
        // Only the equipment container's WeaponSlot image changes with the player class; classes
        // other than the three listed leave the sprite as it is.
        if(slotsType == InventorySlotType.equipmentSlotsScript)
        {
            Transform slot = transform.Find("WeaponSlot");
            if(slot != null)
            {
                if (DataHolder.Instance.player != null)
                {
                    switch (DataHolder.Instance.player.stats.playerClass)
                    {
                        case PlayerClass.warrior:
                            slot.GetComponent<Image>().sprite = warriorWeaponSlot;
                            break;
                        case PlayerClass.rogue:
                            slot.GetComponent<Image>().sprite = rogueWeaponSlot;
                            break;
                        case PlayerClass.wizard:
                            slot.GetComponent<Image>().sprite = wizardWeaponSlot;
                            break;
                    }
                }
            }
        }
    }

    // Поиск свободного слота. null если все слоты заняты.
    public InventorySlot GetFreeSlot()
    {
        if (slots == null)
            return null;
        foreach (InventorySlot slot in slots)
        {
            // Fewer than two children means the slot holds only its highlight; the first such slot
            // in array order is returned.
            if (slot.transform.childCount < 2)
            {
                return slot;
            }
        }
        return null;
    }

    public bool isFull()
    {
        return GetFreeSlot() == null;
    }

    // Количество предметов (по кол-ву занятых слоотов).
    public int ItemsCount()
    {
        // Counts direct children that hold an item, walking the hierarchy instead of the slots
        // array, so it reflects the hierarchy at the moment of the call.
        if (transform.childCount == 0)
        {
            return 0;
        }
        int i = 0;
        for (int j = 0; j < transform.childCount; j++)
        {
            if (transform.GetChild(j).childCount > 1)
            {
                i++;
            }
        }
        return i;
    }

    public bool isEmpty()
    {
        return ItemsCount() == 0;
    }

    public UIItem[] GetAllItems()
    {
        return GetComponentsInChildren<UIItem>();
    }

    public void ClearAllSlots()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            UIItem item = slots[i].GetSlotItem();
            if (item != null)
            {
                Destroy(item.gameObject);
            }
            slots[i].SetupHighLight();
        }   
    }

    private void SetupSlotsType()
    {
        foreach(InventorySlot slot in slots)
        {
            slot.slotType = slotsType;
        }
    }

    public void SellItem(UIItem item)
    {
        // Gold is paid with no check; the caller decides whether the sale is allowed.
        DataHolder.Instance.player.IncreaseGold(item.price);
        DataHolder.Instance.windowsManager.PlayBuySellSound();
        DataHolder.Instance.log.Add("Sold " + item.itemName + " for " + item.price +" gold.", Color.green);
    }

    public bool BuyItem(UIItem item)
    {
        // Проверить, хватает ли золота
        if (DataHolder.Instance.player.stats.gold >= item.price)
        {
            // On success gold is deducted before the caller moves the item; on failure only a
            // message is logged.
            DataHolder.Instance.player.DecreaseGold(item.price);
            DataHolder.Instance.windowsManager.PlayBuySellSound();
            DataHolder.Instance.log.Add("Bought " + item.itemName + " for " + item.price + " gold.", Color.green);
            return true;
        }
        else
        {
            DataHolder.Instance.log.Add("Not enough gold.", Color.red);
            return false;
        }
    }

    public bool PutItemInFreeSlot(UIItem item)
    {
        InventorySlot freeSlot = GetFreeSlot();
        if (freeSlot != null)
        {
            // False when no slot is free.
            return freeSlot.PutItemInSlot(item);
        }
        return false;
    }

    public InventorySlot GetSlotForItemType(ItemType itemType)
    {
        // Only equipment containers map item types to slots; with two slots of one type, such as
        // two ring slots, the first in array order is always returned, occupied or not.
        if (slotsType == InventorySlotType.equipmentSlotsScript)
        {
            foreach (InventorySlot slot in slots)
            {
                if ((itemType == ItemType.armor && slot.slotType == InventorySlotType.armorSlot) ||
                    (itemType == ItemType.boots && slot.slotType == InventorySlotType.bootsSlot) ||
                    (itemType == ItemType.gloves && slot.slotType == InventorySlotType.glovesSlot) ||
                    (itemType == ItemType.helm && slot.slotType == InventorySlotType.helmSlot) ||
                    (itemType == ItemType.necklace && slot.slotType == InventorySlotType.necklaceSlot) ||
                    (itemType == ItemType.ring && slot.slotType == InventorySlotType.ringSlot) ||
                    (itemType == ItemType.shield && slot.slotType == InventorySlotType.shieldSlot) ||
                    (itemType == ItemType.weapon && slot.slotType == InventorySlotType.weaponSlot))
                {
                    return slot;
                }
            }
        }
        return null;
    }

    public UIItem GetItemInSlotNumber(int slotNumber)
    {
        // Numbers are checked against the child count; any number outside that range gives null.
        if (slotNumber <0 || slotNumber >= transform.childCount)
        {
            return null;
        }
        return slots[slotNumber].GetSlotItem();
    }
}
