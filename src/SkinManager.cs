/*
 * Holds the player skin sprites and registers itself in DataHolder on Awake, so other code can
 * look up skins by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinManager : MonoBehaviour {
  public List<Sprite> allSkins;

  public Sprite GetSkinSprite(int skinIndex) {
    if (allSkins == null) {
      Debug.Log("SkinManager: NO SKINS HERE");
      return null;
    }
    // An index at or past the count falls back to the first skin.
    if (skinIndex < allSkins.Count)
      return allSkins[skinIndex];
    else {
      Debug.Log("PlayerSkin number " + skinIndex + " does not exist, it's only " + allSkins.Count + " skins there");
      return allSkins[0];
    }
  }
  //Awake is always called before any Start functions
  void Awake() {
    DataHolder.Instance.skinManager = this;
  }
}
