/*
 * Behaviour for a movable UI window: each time it is enabled it pushes itself back inside the
 * screen, a click brings it in front of its siblings, and helpers read its header text and its
 * child slot grid. TakeAllClick moves every item from this window's bag slots into free player
 * inventory slots, one at a time, until the bag is empty or no free slot remains. Closing is
 * handed to the windows manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WindowScript : MonoBehaviour, IPointerClickHandler {

	public GameObject parentWindow;

	private void OnEnable() {
		// Screen pixels per canvas unit, e.g. a 1080-pixel screen with a 720 reference gives 1.5,
		// so a window 400 units wide has a 300-pixel half width.
		float screenScaleRatio = Screen.height / DataHolder.Instance.canvasScalerYresolution;

		RectTransform myRectTransform = GetComponent<RectTransform>();
		Vector2 halfWindowsSize = Vector2.zero;
		halfWindowsSize.x = myRectTransform.sizeDelta.x / 2 * screenScaleRatio;
		halfWindowsSize.y = myRectTransform.sizeDelta.y / 2 * screenScaleRatio;

		Vector3 correctPositionByScreenBorders = Vector3.zero;

		// Strict Window is visible
		if (myRectTransform.position.x + halfWindowsSize.x > Screen.width) {
			correctPositionByScreenBorders.x = Screen.width - halfWindowsSize.x;
		}
		if (myRectTransform.position.x - halfWindowsSize.x < 0) {
			correctPositionByScreenBorders.x = halfWindowsSize.x;
		}

		if (myRectTransform.position.y + halfWindowsSize.y > Screen.height) {
			correctPositionByScreenBorders.y = Screen.height - halfWindowsSize.y;
		}
		if (myRectTransform.position.y - halfWindowsSize.y < 0) {
			correctPositionByScreenBorders.y = halfWindowsSize.y;
		}

		// relocate
		if (correctPositionByScreenBorders.x != 0 || correctPositionByScreenBorders.y != 0) {
			// not aplay "not need x,y borders" - no screenBorder Strict relocation
			if (correctPositionByScreenBorders.x == 0) {
				// A zero component means that axis needed no correction, so its current coordinate
				// is kept; z becomes 0.
				correctPositionByScreenBorders.x = myRectTransform.position.x;
			}
			if (correctPositionByScreenBorders.y == 0) {
				correctPositionByScreenBorders.y = myRectTransform.position.y;
			}
			myRectTransform.position = correctPositionByScreenBorders;
		}
	}

	public void OpenWindow(GameObject parentWindowGameObject) {
		// Records the opener, then activates the window, which runs the border clamp in OnEnable.
		parentWindow = parentWindowGameObject;
		gameObject.SetActive(true);
	}

	public void OnPointerClick(PointerEventData eventData) {
		// The last sibling is drawn on top of the other windows.
		transform.SetAsLastSibling();
	}

	public void CloseWindow() {
		DataHolder.Instance.windowsManager.CloseWindow(this);
	}

	public string GetWindowHeader() {
		// Searches direct children only; a window without "HeaderText" yields an empty string.
		Transform headerText = transform.Find("HeaderText");
		
		if (headerText != null) {
			return headerText.GetComponent<Text>().text;
		}
		
		return string.Empty;
	}

	public SlotsScript GetWindowSlotsScript() {
		// get SlotsPanel > Slots
		Transform slotsPanel = transform.Find("SlotsPanel");
		if (slotsPanel != null){
			Transform slots = slotsPanel.Find("Slots");
			if (slots != null){
				return slots.GetComponent<SlotsScript>();
			}


		}
		return null;

	}

	public void InitializeWindowSlots() {
		// Unlike GetWindowSlotsScript, takes the first SlotsScript found anywhere under this
		// window.
		SlotsScript thisReferenceSlots = gameObject.GetComponentInChildren<SlotsScript>();
		if (thisReferenceSlots != null) {
			thisReferenceSlots.Initialize();
		}
	}

	public void TakeAllClick() {
		// Brings the window to the front before moving items.
		transform.SetAsLastSibling();

				SlotsScript thisSlotsInventory = DataHolder.Instance.windowsManager.inventoryWindow.transform.GetComponentInChildren<SlotsScript>();

		if (thisSlotsInventory != null) {

			if (!thisSlotsInventory.isFull()) {

			SlotsScript thisBagSlots = GetWindowSlotsScript();
			
			Debug.Log(thisBagSlots);
			// Only bag windows are emptied; other slot grids are left alone.
			if (thisBagSlots != null && thisBagSlots.slotsType == InventorySlotType.bagSlot) {


				UIItem[] itemsToTake = thisBagSlots.GetAllItems();

				if (itemsToTake.Length > 0) {


				for (int i = 0; i < itemsToTake.Length; i++) {
						// A free slot is fetched per item, so the loop stops with a log message as
						// soon as the inventory fills mid-transfer.
						InventorySlot freeSlot = thisSlotsInventory.GetFreeSlot();
						
						if (freeSlot == null) {
								DataHolder.Instance.log.Add("Inventory is full!", Color.red);
								break;
							} 
							
							// The old slot is taken before the item moves so both the emptied and
							// the filled slot can refresh their highlight afterwards.
							InventorySlot oldSlot = itemsToTake[i].GetItemSlot();
							
							// also replaces scale to 37px height
							itemsToTake[i].gameObject.transform.SetParent(freeSlot.transform, false);
							
							oldSlot.SetupHighLight();
							freeSlot.SetupHighLight();

							// Plays once per moved item.
							DataHolder.Instance.windowsManager.PlayPutItemSound();


							
						}

}else
                    {
                        Debug.Log("itemstotake = 0");
                    }


			} else{
                Debug.Log("NOT thisBagSlots != null && thisBagSlots.slotsType == InventorySlotType.bagSlot");
                }


			} else {
								DataHolder.Instance.log.Add("Inventory is full!", Color.red);
			}
		} else {
                Debug.Log("Inventory is null");
        }
	}
}
