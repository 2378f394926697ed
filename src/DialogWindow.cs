/*
 * Shows a modal yes/no dialog above its sibling UI, with a full-screen blocker behind it. One
 * Initialize overload ties the dialog to an item that is destroyed on Yes. The other stores a
 * callback that receives the answer on either button. Both buttons then close the window through
 * the WindowScript on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DialogWindow : MonoBehaviour {
  public Image dialogImage;
  public Text dialogText;
  public RectTransform screenBlocker;
  WindowScript windowScript;

  public bool dialogResult;

  Func<bool, bool> callBackFunction = null; 
  UIItem itemToDestroy = null;

	// Use this for initialization
	void OnEnable () {
    // Fetched on each enable, so the object must have been enabled before a button is clicked.
    windowScript = gameObject.GetComponent<WindowScript>();
	}

  void SetupScreenBlocker() {
      DataHolder.Instance.windowsManager.HideToolTip();
      transform.SetAsLastSibling();
      // Twice the screen size, so the blocker covers the whole screen whatever its anchor or
      // position.
      screenBlocker.sizeDelta = new Vector2(Screen.width * 2, Screen.height * 2);
  }

  public void Initialize(UIItem item, string msg) {
    SetupScreenBlocker();
    if (item != null && dialogImage != null) {
      dialogImage.sprite = item.itemImage.sprite;
      dialogImage.color = item.itemImage.color;
    }
    if (dialogText != null) {
      if (msg != string.Empty)
        dialogText.text = msg;
      else
        dialogText.text = "Default dialog text.";
    }
    callBackFunction = null;
    itemToDestroy = item;
    dialogResult = false;
  }

  public void Initialize(string msg, Func<bool, bool> callBack) {
    SetupScreenBlocker();
    if (dialogText != null) {
      if (msg != string.Empty)
        dialogText.text = msg;
      else
        dialogText.text = "Default dialog text.";
    }
    callBackFunction = callBack;
    itemToDestroy = null;
    dialogResult = false;

  }

  public void ClickYes() {
    dialogResult = true;
    // The item case wins: when an item is set, no callback is called.
    if (itemToDestroy != null) {
      itemToDestroy.DestroyThisItem();
    } else
    if (callBackFunction != null) {
      callBackFunction(dialogResult);
    }
    windowScript.CloseWindow();
  }

  public void ClickNo() {
    dialogResult = false; 
    if (callBackFunction != null) {
      callBackFunction(dialogResult);
    }
    windowScript.CloseWindow();
  }

  bool ExampleFunctionForCallBack(bool dlgResult) {
    if (dlgResult == true)
      Debug.Log("Dialog result is true");
    return true;
  }

}
