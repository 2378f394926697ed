/*
 * Key-rebinding menu. WantToDefineButton marks one button as waiting and locks all buttons, OnGUI
 * takes the next key event, and DoneWaiting unlocks the buttons and redraws their labels from the
 * shared DataHolder.keys bindings. Indexes 0 to 9 map to forward, back, left, right, heal, mana
 * heal, inventory, player stats, use and space, in the same order in DetermineNewKey and
 * SetButtonsTexts, so menuButtons needs at least ten buttons in that order. Escape cancels without
 * a change; KeyCode.None or a key already bound plays an error sound and keeps waiting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControlsDefine : MonoBehaviour
{
	public Sprite normalButtonSprite;
	public Sprite waitingButtonSprite;
	public WindowsManager windowsManager;

	public Button[] menuButtons;
	int waitingButtonIndex;
	bool isWaitingForInput;
	Event keyEvent;
	KeyCode newKey;

	void OnEnable()
	{
		// Resets state each time the menu opens, so a wait left unfinished earlier does not carry
		// over.
		waitingButtonIndex = 0;
		isWaitingForInput = false;
		for (int i = 0; i < menuButtons.Length; i++)
		{
			menuButtons[i].GetComponent<Image>().sprite = normalButtonSprite;
		}
		SetAllButtonsInteractable(true);
		SetButtonsTexts();
	}

	void OnGUI()
	{
		keyEvent = Event.current;
		// OnGUI can run several times per frame; only key events act, and only while waiting.
		if (keyEvent.isKey && isWaitingForInput)
		{
			if (keyEvent.keyCode != KeyCode.Escape)
			{
				if (keyEvent.keyCode != KeyCode.None && !CheckNewKeyUsed(keyEvent.keyCode))
				{
					newKey = keyEvent.keyCode;
					DetermineNewKey(newKey);
					DoneWaiting();
				}
				else
				{
					windowsManager.PlayWrongSound();
				}
			}
			else
			{
				DoneWaiting();
			}
		}
	}

	/// <summary>
	/// Checks all ten bindings, including the one being replaced, so pressing that action's current
	/// key is also rejected.
	/// </summary>
	bool CheckNewKeyUsed(KeyCode aKey)
	{
		return	aKey == DataHolder.keys.forwardKey ||
				aKey == DataHolder.keys.backKey ||
				aKey == DataHolder.keys.leftKey ||
				aKey == DataHolder.keys.rightKey ||
				aKey == DataHolder.keys.healKey ||
				aKey == DataHolder.keys.manaHealKey ||
				aKey == DataHolder.keys.inventoryKey ||
				aKey == DataHolder.keys.playerStatsKey ||
				aKey == DataHolder.keys.useKey ||
				aKey == DataHolder.keys.spaceKey;
	}

	/// <summary>
	/// Writes the newKey field, set just before this call to the same value as aKey; an index
	/// outside 0 to 9 changes nothing.
	/// </summary>
	void DetermineNewKey(KeyCode aKey)
	{
		Debug.Log("New key is " + aKey.ToString());
		switch (waitingButtonIndex)
		{
			case 0:
				DataHolder.keys.forwardKey = newKey;
				break;
			case 1:
				DataHolder.keys.backKey = newKey;
				break;
			case 2:
				DataHolder.keys.leftKey = newKey;
				break;
			case 3:
				DataHolder.keys.rightKey = newKey;
				break;
			case 4:
				DataHolder.keys.healKey = newKey;
				break;
			case 5:
				DataHolder.keys.manaHealKey = newKey;
				break;
			case 6:
				DataHolder.keys.inventoryKey = newKey;
				break;
			case 7:
				DataHolder.keys.playerStatsKey = newKey;
				break;
			case 8:
				DataHolder.keys.useKey = newKey;
				break;
			case 9:
				DataHolder.keys.spaceKey = newKey;
				break;
		}
	}

	void DoneWaiting()
	{
		SetAllButtonsInteractable(true);
		SetButtonsTexts();
		// Restores the sprite only on the button that was waiting.
		menuButtons[waitingButtonIndex].GetComponent<Image>().sprite = normalButtonSprite;
		isWaitingForInput = false;
	}

	void SetButtonsTexts()
	{
		menuButtons[0].transform.GetComponentInChildren<Text>().text = DataHolder.keys.forwardKey.ToString();
		menuButtons[1].transform.GetComponentInChildren<Text>().text = DataHolder.keys.backKey.ToString();
		menuButtons[2].transform.GetComponentInChildren<Text>().text = DataHolder.keys.leftKey.ToString();
		menuButtons[3].transform.GetComponentInChildren<Text>().text = DataHolder.keys.rightKey.ToString();
		menuButtons[4].transform.GetComponentInChildren<Text>().text = DataHolder.keys.healKey.ToString();
		menuButtons[5].transform.GetComponentInChildren<Text>().text = DataHolder.keys.manaHealKey.ToString();
		menuButtons[6].transform.GetComponentInChildren<Text>().text = DataHolder.keys.inventoryKey.ToString();
		menuButtons[7].transform.GetComponentInChildren<Text>().text = DataHolder.keys.playerStatsKey.ToString();
		menuButtons[8].transform.GetComponentInChildren<Text>().text = DataHolder.keys.useKey.ToString();
		menuButtons[9].transform.GetComponentInChildren<Text>().text = DataHolder.keys.spaceKey.ToString();
	}

	void SetAllButtonsInteractable(bool isInteractable)
	{
		for (int i = 0; i < menuButtons.Length; i++)
		{
			menuButtons[i].interactable = isInteractable;
		}
	}

	public void WantToDefineButton(int buttonIndex)
	{
		waitingButtonIndex = buttonIndex;
		menuButtons[waitingButtonIndex].GetComponent<Image>().sprite = waitingButtonSprite;
		menuButtons[waitingButtonIndex].transform.GetComponentInChildren<Text>().text = "...";
		SetAllButtonsInteractable(false);
		isWaitingForInput = true;
	}

	/// <summary>
	/// DoneWaiting runs first to cancel any wait and again to show the default keys on the labels.
	/// </summary>
	public void SetDefaultButtons()
	{
		DoneWaiting();
		DataHolder.keys.SetDefaults();
		DoneWaiting();
	}
}
