/*
 * Lets the user drag a UI window by a child handle, which moves its parent to follow the mouse and
 * keeps the parent on screen. Begin-drag caches the mouse offset and the window's half size in
 * pixels for use during the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragWindow : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
  private RectTransform parentRect;
  Vector3 difference;
  float diffX;
  float diffY;
  Vector2 halfWindow;
  Vector3 newPos;
  float scaleRatio;

  /// <summary>
  /// Treats position as the window's centre and clamps it so each edge stays on screen. A 0 in
  /// newPos means that axis was not clamped, and z stays 0.
  /// </summary>
  void SetRestrictedPos(RectTransform rect) {
    newPos.x = 0;
    newPos.y = 0;
    if (rect.position.x + halfWindow.x > Screen.width) {
      newPos.x = Screen.width - halfWindow.x;
    }
    if (rect.position.x - halfWindow.x < 0) {
      newPos.x = halfWindow.x;
    }
    if (rect.position.y + halfWindow.y > Screen.height) {
      newPos.y = Screen.height - halfWindow.y;
    }
    if (rect.position.y - halfWindow.y < 0) {
      newPos.y = halfWindow.y;
    }
    if (newPos.x != 0 || newPos.y != 0) {
      if (newPos.x == 0)
        newPos.x = rect.position.x;
      if (newPos.y == 0)
        newPos.y = rect.position.y;
      rect.position = newPos;
    }
  }

  public void OnBeginDrag(PointerEventData eventData) {
    parentRect = transform.parent.GetComponent<RectTransform>();
    scaleRatio = Screen.height / DataHolder.Instance.canvasScalerYresolution;
    difference = Vector3.zero;
    // Keeping the offset stops the window from jumping to centre itself on the cursor.
    difference.x = Input.mousePosition.x - transform.parent.position.x;
    difference.y = Input.mousePosition.y - transform.parent.position.y;
    halfWindow = Vector2.zero;
    // sizeDelta is in canvas units, and scaleRatio turns it into pixels: a 400-wide window at
    // ratio 0.5 gives halfWindow.x 100.
    halfWindow.x = ((parentRect.sizeDelta.x / 2) * scaleRatio);
    halfWindow.y = ((parentRect.sizeDelta.y / 2) * scaleRatio);

  }

  public void OnDrag(PointerEventData eventData) {
    transform.parent.position = Input.mousePosition - difference;
    SetRestrictedPos(parentRect);
  }

  public void OnEndDrag(PointerEventData eventData) {
    
  }
}
