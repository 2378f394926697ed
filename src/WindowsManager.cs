using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens, closes and orders the UI windows, the tooltips and the dialog, and plays the UI sounds.
/// Every field may be left empty (the Menu scene has only the dialog and the sounds).
/// </summary>
public class WindowsManager : MonoBehaviour
{
    public WindowScript inventoryWindow;
    public WindowScript characterWindow;
    public WindowScript playerStatsWindow;
    public WindowScript stashWindow;
    public WindowScript sharedStashWindow;
    public WindowScript shopWindow;
    public WindowScript dialogWindow;

    public GameObject bagWindowPrefab;
    public Transform canvas;

    public ToolTip toolTip;

    public AudioSource audioSource;
    public AudioClip putItemSound;
    public AudioClip buySellSound;
    public AudioClip wrongSound;

    List<WindowScript> bagWindows = new List<WindowScript>();

    void Awake()
    {
        DataHolder.Instance.windowsManager = this;
    }

    /// <summary>
    /// The tooltips are active in the scene so that their own Start runs first; they are hidden
    /// here until an item is hovered.
    /// </summary>
    void Start()
    {
        HideToolTip();
    }

    public void ToggleInventory()
    {
        ToggleWindow(inventoryWindow);
    }

    public void ToggleCharacterWindow()
    {
        ToggleWindow(characterWindow);
    }

    public void TogglePlayerStatsWindow()
    {
        ToggleWindow(playerStatsWindow);
    }

    void ToggleWindow(WindowScript window)
    {
        if (window == null)
            return;
        if (!window.gameObject.activeSelf)
            window.gameObject.SetActive(true);
        else
            CloseWindow(window);
    }

    /// <summary>
    /// Opening also shows the inventory, since buying and selling work between the two.
    /// </summary>
    public void OpenOrCloseShop(bool open)
    {
        if (shopWindow == null)
            return;
        if (open)
        {
            if (inventoryWindow != null)
                inventoryWindow.gameObject.SetActive(true);
            shopWindow.gameObject.SetActive(true);
            shopWindow.transform.SetAsLastSibling();
        }
        else
        {
            CloseWindow(shopWindow);
        }
    }

    public void CloseWindow(WindowScript window)
    {
        if (window == null)
            return;
        window.gameObject.SetActive(false);
        HideToolTip();
        if (window == dialogWindow)
            DataHolder.Instance.ResumeGame();
    }

    public WindowScript CreateBagWindow(List<UIItem> items, Vector3 bagPosition, float xShift)
    {
        if (bagWindowPrefab == null)
            return null;

        GameObject bagWindowObject = Instantiate(bagWindowPrefab);
        if (canvas != null)
            bagWindowObject.transform.SetParent(canvas, false);
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(bagPosition);
        screenPosition.x += xShift;
        bagWindowObject.transform.position = screenPosition;
        bagWindowObject.transform.SetAsLastSibling();

        WindowScript bagWindow = bagWindowObject.GetComponent<WindowScript>();
        SlotsScript bagSlots = bagWindow.GetWindowSlotsScript();
        foreach (UIItem item in items)
        {
            if (item == null)
                continue;
            // An item that does not fit would be left loose in the scene.
            if (bagSlots == null || !bagSlots.PutItemInFreeSlot(item))
                Destroy(item.gameObject);
        }

        bagWindows.Add(bagWindow);
        return bagWindow;
    }

    public void OpenBagWindow(WindowScript bagWindow)
    {
        if (bagWindow == null)
            return;
        bagWindow.gameObject.SetActive(true);
        bagWindow.transform.SetAsLastSibling();
    }

    public void DestroyBagWindow(WindowScript bagWindow)
    {
        bagWindows.Remove(bagWindow);
        if (bagWindow != null)
            Destroy(bagWindow.gameObject);
        HideToolTip();
    }

    /// <summary>
    /// Bag windows are only hidden, so the same bag reopens with what is left in it.
    /// </summary>
    public void CloseAllInteractingWindows()
    {
        foreach (WindowScript bagWindow in bagWindows)
        {
            CloseWindow(bagWindow);
        }
        OpenOrCloseShop(false);
    }

    public void OpenYesNoDialog(string message, Func<bool, bool> callback)
    {
        DialogWindow dialog = OpenDialog();
        if (dialog != null)
            dialog.Initialize(message, callback);
    }

    public void OpenDestroyItemDialog(UIItem item, string message)
    {
        DialogWindow dialog = OpenDialog();
        if (dialog != null)
            dialog.Initialize(item, message);
    }

    /// <summary>
    /// Shows the dialog window and pauses the game; CloseWindow resumes it.
    /// </summary>
    DialogWindow OpenDialog()
    {
        if (dialogWindow == null)
            return null;
        dialogWindow.gameObject.SetActive(true);
        // A second PauseGame would store time scale 0 and the game would never resume.
        if (!DataHolder.isPaused)
            DataHolder.Instance.PauseGame();
        return dialogWindow.GetComponent<DialogWindow>();
    }

    public void ShowToolTip(UIItem item)
    {
        if (toolTip == null)
            return;
        toolTip.gameObject.SetActive(true);
        toolTip.ShowToolTipOnItem(item);
    }

    public void HideToolTip()
    {
        if (toolTip == null)
            return;
        toolTip.gameObject.SetActive(false);
        if (toolTip.equipmentToolTip != null)
            toolTip.equipmentToolTip.gameObject.SetActive(false);
    }

    public void PlayPutItemSound()
    {
        PlaySound(putItemSound);
    }

    public void PlayBuySellSound()
    {
        PlaySound(buySellSound);
    }

    public void PlayWrongSound()
    {
        PlaySound(wrongSound);
    }

    void PlaySound(AudioClip clip)
    {
        if (audioSource != null && clip != null)
            audioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Inventory first, so a list of one means only the inventory is open.
    /// </summary>
    public List<SlotsScript> GetOpenedWindowsSlots()
    {
        List<SlotsScript> openedSlots = new List<SlotsScript>();
        AddOpenedWindowSlots(openedSlots, inventoryWindow);
        foreach (WindowScript bagWindow in bagWindows)
        {
            AddOpenedWindowSlots(openedSlots, bagWindow);
        }
        AddOpenedWindowSlots(openedSlots, stashWindow);
        AddOpenedWindowSlots(openedSlots, sharedStashWindow);
        AddOpenedWindowSlots(openedSlots, characterWindow);
        AddOpenedWindowSlots(openedSlots, shopWindow);
        return openedSlots;
    }

    void AddOpenedWindowSlots(List<SlotsScript> openedSlots, WindowScript window)
    {
        if (window == null || !window.gameObject.activeSelf)
            return;
        SlotsScript slots = window.GetWindowSlotsScript();
        if (slots != null)
            openedSlots.Add(slots);
    }
}
