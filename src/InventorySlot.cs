/*
 * Represents one inventory cell as a UI object whose first child is a highlight image and whose
 * optional second child is a UIItem, so a child count above one means the cell is occupied. Drops
 * arrive through OnDrop. It filters them by the slot the item came from and by the slot types the
 * item allows. It then routes each drop to one of three handlers, or accepts it directly,
 * depending on whether this cell is busy and whether the item came from the same SlotsScript
 * container. Buying and selling go to the parent SlotsScript, messages go to
 * DataHolder.Instance.log, and each placement ends by recolouring the affected cell through
 * SetupHighLight.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour, IDropHandler
{
    /// <summary>
    /// Set per slot only for equipment and socketWorks containers; for other containers
    /// SlotsScript.Initialize overwrites it with the container's slotsType.
    /// </summary>
    [Header("Устанавливать в SlotsScript на паренте")]
    public InventorySlotType slotType;

    /// <summary>
    /// Found by Initialize from the child named Highlight; the colouring methods call Initialize
    /// first if it is still null, because SetupHighLight can run before Start.
    /// </summary>
    [HideInInspector]
    public Image highLight;
    /// <summary>
    /// Tints per item quality applied to the highlight; commonColor has zero alpha, so an empty
    /// cell and a common item both show no tint.
    /// </summary>
    public Color crapColor = new Color(0.898f, 0.898f, 0.898f, 0.231f);
    public Color commonColor = new Color(0.286f, 0.286f, 0.286f, 0.000f);
    public Color magicColor = new Color(0.345f, 0.467f, 0.839f, 0.431f);
    public Color rareColor = new Color(0.992f, 0.961f, 0.192f, 0.231f);
    public Color epicColor = new Color(0.992f, 0.663f, 0.192f, 0.231f);
    public Color uniqueColor = new Color(0.992f, 0.192f, 0.918f, 0.231f);
    public Color questColor = new Color(0.180f, 0.925f, 0.137f, 0.231f);

    private void Start()
    {
        // Looks the highlight up only if SlotsScript.Initialize has not already done so.
        if (highLight == null)
        {
            Initialize();
        }
    }

    public void Initialize()
    {
        // Requires a child named exactly Highlight that carries an Image component.
        highLight = transform.Find("Highlight").GetComponent<Image>();
    }

    public void SetupHighLight()
    {
        // Exactly one child means only the highlight is present, so the cell is empty.
        if (transform.childCount == 1)
            SetColorFree();
        else
        {
            // Takes the first UIItem found, so the tint follows the single item the cell is
            // expected to hold.
            UIItem item = GetComponentInChildren<UIItem>();
            if (item != null)
                SetColorQuality(item.itemQuality);
            else
                Debug.Log("Failed to setup inventory slot color of "+ gameObject.name);
        }
    }

    private void SetColorFree()
    {
        if (highLight == null)
        {
            Initialize();
        }
        highLight.color = commonColor;
    }

    private void SetColorQuality(ItemQuality quality)
    {
        if (highLight == null)
        {
            Initialize();
        }
        // Any quality not listed here falls back to the common tint.
        switch (quality)
        {
            case ItemQuality.crap:
                highLight.color = crapColor;
                break;
            case ItemQuality.common:
                highLight.color = commonColor;
                break;
            case ItemQuality.magic:
                highLight.color = magicColor;
                break;
            case ItemQuality.rare:
                highLight.color = rareColor;
                break;
            case ItemQuality.epic:
                highLight.color = epicColor;
                break;
            case ItemQuality.unique:
                highLight.color = uniqueColor;
                break;
            case ItemQuality.quest:
                highLight.color = questColor;
                break;
            default:
                highLight.color = commonColor;
                break;
        }
    }

    // есть ли в этом слоте что-то
    public bool isBusy()
    {
        return transform.childCount > 1;
    }

    // SlotsScript родителя этого слота
    public SlotsScript GetThisSlotParentSlotsScript()
    {
        return transform.parent.GetComponent<SlotsScript>();
    }

    // предмет, который лежит в слоте
    public UIItem GetSlotItem()
    {
        return GetComponentInChildren<UIItem>();
    }

    public bool PutItemInSlot(UIItem item)
    {
        // Refuses when an item is already present and logs each child name to help trace the extra
        // child; the caller gets false and the item is not moved.
        if (transform.childCount > 1)
        {
            Debug.Log("childcount: " + transform.childCount);
            for(int i=0; i<transform.childCount;i++)
                Debug.Log("slot's child: " + transform.GetChild(i).name);
            return false;
        }
        // worldPositionStays false keeps the item's local position, rotation and scale, so it lays
        // out relative to the slot instead of keeping its on-screen position.
        item.transform.SetParent(transform, false);
        SetupHighLight();
        return true;
    }

    private void AcceptDragItem(UIItem dragItem)
    {
        // Performs no occupancy check; callers reach it only after finding the cell free or after
        // moving the previous item out.
        dragItem.transform.SetParent(transform, false);
        SetupHighLight();
    }

    // В этот слот кидают новый предмет
    public void OnDrop(PointerEventData eventData)
    {
        // pointerDrag is the object being dragged; drops of anything without a UIItem are ignored.
        UIItem dragItem = eventData.pointerDrag.GetComponent<UIItem>();
        if (dragItem != null)
        {
            InventorySlotType originSlotType = dragItem.originSlot.slotType;
            // Shop items may land only in player inventory slots, and items from a
            // showMagicSphereSlot cannot be dropped anywhere.
            if ((originSlotType == InventorySlotType.shopSlot && slotType != InventorySlotType.playerInventorySlot) || originSlotType == InventorySlotType.showMagicSphereSlot)
                return;

            // The item's own rule decides which slot types accept it; a refused drop changes
            // nothing here.
            if (dragItem.CanPutInSlotType(slotType))
            {
                if (transform.childCount > 1)
                {
                    // The same parent transform means the item came from this same container.
                    if (dragItem.originSlot.transform.parent == transform.parent)
                    {
                        BusySlotThisContainer(dragItem);
                    }
                    else
                    {
                        BusySlotOtherContainer(dragItem);
                    }
                }
                else
                {// в слоте ничего нет
                    if (dragItem.originSlot.transform.parent == transform.parent)
                    {
                        AcceptDragItem(dragItem);
                    }
                    else
                    {
                        FreeSlotOtherContainer(dragItem);
                    }
                }
            }
        }
    }

    // в этом слоте уже есть предмет, кидают в на вещь в этом контейнере
    private void BusySlotThisContainer(UIItem item)
    {
        // Items already in the equipment container are not swapped with one another.
        if(item.originSlot.transform.parent.GetComponent<SlotsScript>().slotsType == InventorySlotType.equipmentSlotsScript)
        {
            return; // Менять надетые вещи нельзя
        }

        // self item;
        UIItem slotItem = this.GetSlotItem();
        // Swaps only when the origin slot holds nothing besides its highlight; the resident item
        // moves out before the dragged item moves in, so neither slot ends up with two items.
        if (slotItem != null && item.originSlot.transform.childCount < 2)
        {
            // swap
            slotItem.transform.SetParent(item.originSlot.transform, false);
            item.originSlot.SetupHighLight();

            item.transform.SetParent(transform, false);
            SetupHighLight();
        }
    }

    // в этом слоте уже есть предмет, кидают вне его контейнера. Item - предмет, который сюда кидают
    private void BusySlotOtherContainer(UIItem item)
    {
        SlotsScript thisParent = GetThisSlotParentSlotsScript();
        // Fullness is checked before BuyItem so gold is not taken when there is nowhere to put the
        // purchase.
        if (item.originSlot.slotType == InventorySlotType.shopSlot) // Покупка
        {
            if (thisParent.isFull())
            {
                if(slotType == InventorySlotType.playerInventorySlot)
                    DataHolder.Instance.log.Add("Inventory is full!", Color.red);
                else
                    DataHolder.Instance.log.Add("Container is full!", Color.red);
                return;
            }
            if (thisParent.BuyItem(item))
            {
                // The purchase goes to the container's first free slot, not to the occupied cell
                // it was dropped on.
                InventorySlot freeSlot = thisParent.GetFreeSlot();
                if (freeSlot != null)
                {
                    item.transform.SetParent(freeSlot.transform, false);
                    freeSlot.SetupHighLight();
                }
                else
                {
                    if (slotType == InventorySlotType.playerInventorySlot)
                        DataHolder.Instance.log.Add("Inventory is full!", Color.red);
                    else
                        DataHolder.Instance.log.Add("Container is full!", Color.red);
                }
            }
        }
        else
        {
            // Quest items skip this branch and are never sold.
            if(slotType == InventorySlotType.shopSlot && item.itemType != ItemType.quest)
            {// Продажа
                thisParent.SellItem(item);

                // The sold item joins the shop's stock in its first free slot, or is destroyed
                // when the shop has no room; the gold is paid either way.
                InventorySlot freeSlot = thisParent.GetFreeSlot();
                if (freeSlot != null)
                {
                    item.transform.SetParent(freeSlot.transform, false);
                    freeSlot.SetupHighLight();
                }
                else
                {
                    Destroy(item.gameObject);
                }
            }
            else
            {
                // Dropping onto an occupied equipment slot swaps: the worn item goes back to the
                // slot the new one came from, and player stats are then recomputed.
                if(thisParent.slotsType == InventorySlotType.equipmentSlotsScript)
                {
                    UIItem slotItem = this.GetSlotItem();
                    if (slotItem != null && item.originSlot.transform.childCount <2)
                    {
                        // swap
                        slotItem.transform.SetParent(item.originSlot.transform, false);
                        item.originSlot.SetupHighLight();
                        DataHolder.Instance.log.Add("Unequipped " + slotItem.itemName, Color.green);
                        item.transform.SetParent(transform, false);
                        SetupHighLight();
                        DataHolder.Instance.log.Add("Equipped " + item.itemName, Color.green);
                        DataHolder.Instance.player.UpdatePlayerStatsAndInterface();
                    }
                }
                else
                {
                    // For these slot types the resident item is pushed to the player inventory
                    // window instead of being swapped back to the origin slot.
                    if (slotType == InventorySlotType.socketWorksSlot || slotType == InventorySlotType.putMagicSphereSlot)
                    {// Предмет из слота переносится в инвентарь, новый предмет кладётся в слот
                        // Checked first so the resident item is not lost when the inventory has no
                        // room.
                        if (DataHolder.Instance.windowsManager.inventoryWindow.GetWindowSlotsScript().isFull())
                        {
                            DataHolder.Instance.log.Add("Inventory is full!", Color.red);
                            return;
                        }

                        InventorySlot openSlot = DataHolder.Instance.windowsManager.inventoryWindow.GetWindowSlotsScript().GetFreeSlot();
                        if (openSlot != null)
                        {
                            // The resident item is moved out before the dragged item is accepted,
                            // keeping this cell at one item.
                            openSlot.PutItemInSlot(GetSlotItem());
                            AcceptDragItem(item);
                        }

                        Debug.Log("Busy socketWorks slot");
                    }
                    else
                    {
                        // Any other busy drop lands in the first free slot of this container
                        // instead of the occupied cell.
                        InventorySlot freeSlot = thisParent.GetFreeSlot();
                        if (freeSlot != null)
                        {
                            Debug.Log("Кидаю в первый свободный слот");
                            freeSlot.AcceptDragItem(item);
                        }
                        else
                        {
                            if (slotType == InventorySlotType.playerInventorySlot)
                                DataHolder.Instance.log.Add("Inventory is full!", Color.red);
                            else
                                DataHolder.Instance.log.Add("Container is full!", Color.red);
                        }
                    }
                }
            }
        }
    }

    // в этом слоте нет предмета,  кидают вне его контейнера.
    private void FreeSlotOtherContainer(UIItem item)
    {
        // Same lookup as GetThisSlotParentSlotsScript.
        SlotsScript thisParent = transform.parent.GetComponent<SlotsScript>();
        if (item.originSlot.slotType == InventorySlotType.shopSlot)
        { // Покупка
            // The item is placed here only if BuyItem succeeded; otherwise nothing moves.
            if (thisParent.BuyItem(item))
            {
                AcceptDragItem(item);
            }
        }
        else
        {
            // Продажа
            if (slotType == InventorySlotType.shopSlot && item.itemType != ItemType.quest)
            {
                // Same sell path as in the busy case: pay first, then store the item in the shop's
                // first free slot or destroy it.
                thisParent.SellItem(item);
                InventorySlot freeSlot = transform.parent.GetComponent<SlotsScript>().GetFreeSlot();
                if (freeSlot != null)
                {
                    item.transform.SetParent(freeSlot.transform, false);
                    freeSlot.SetupHighLight();
                }
                else
                {
                    Destroy(item.gameObject);
                }
            }
            else
            {
                // Equipping into an empty equipment slot logs the change and refreshes player
                // stats; other containers simply take the item.
                if(thisParent.slotsType == InventorySlotType.equipmentSlotsScript)
                {
                    AcceptDragItem(item);
                    DataHolder.Instance.log.Add("Equipped " +item.itemName, Color.green);
                    DataHolder.Instance.player.UpdatePlayerStatsAndInterface();
                }
                else
                {
                    AcceptDragItem(item);
                }
            }
        }
    }
}
