/*
 * Loads every sprite from the bullets sheet in Resources on Awake and registers itself on the
 * DataHolder singleton, then serves sprites by name and glow materials by colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletManager : MonoBehaviour {

	public List<Sprite> bulletSprites;
	public List<Material> materials;

	void Awake () {
		Sprite[] sprites = Resources.LoadAll<Sprite> ("SpriteSheet/bullets");
		bulletSprites = new List<Sprite> ();
		bulletSprites.AddRange (sprites);

		DataHolder.Instance.bulletManager = this;
	}

	public Sprite GetSpriteByName (string bulletSpriteName)
	{
		// Linear search by name; gives null when no sprite matches.
		return bulletSprites.Find(sprite => sprite.name == bulletSpriteName);
	}

	public Material GetGlowMaterial(GlowColor glowColor)
	{
		// Needs materials filled in this colour order; any other colour falls back to the first
		// material.
		switch (glowColor)				{
			case GlowColor.blue:
				return materials[0];
			case GlowColor.cyan:
				return materials[1];
			case GlowColor.green:
				return materials[2];
			case GlowColor.purple:
				return materials[3];
			case GlowColor.red:
				return materials[4];
			case GlowColor.yellow:
				return materials[5];
			default:
				return materials[0];
		}
	}
}
