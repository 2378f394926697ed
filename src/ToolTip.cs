/*
 * Fills an item tooltip panel from a UIItem. ShowToolTipOnItem first resets every text to empty
 * and hides most sections through ClearToolTip, then runs the section setters in a fixed order;
 * each setter fills its text and turns its section on only when the item has data for it. An
 * instance with equipmentToolTip assigned at Start acts as the main tooltip: it moves itself to
 * the hovered item and makes the secondary ToolTip show whatever is equipped in the matching
 * equipment slot, for comparison. An instance without one skips positioning. After filling, a
 * weapon the player's class cannot use gets a red header.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Globalization;

/// <summary>
/// Tooltip is set by child UIItem
/// </summary>

public class ToolTip : MonoBehaviour {

	// Equipment item slots
	public InventorySlot equipmentSlotRing;
	public InventorySlot equipmentSlotHelm;
	public InventorySlot equipmentSlotNecklace;
	public InventorySlot equipmentSlotWeapon;
	public InventorySlot equipmentSlotArmor;
	public InventorySlot equipmentSlotShield;
	public InventorySlot equipmentSlotGloves;
	public InventorySlot equipmentSlotBoots;
	public Sprite emptySocketSprite;
	public Sprite busySocketSprite;
    public RectTransform tooltipRectTransform;
	/// <summary>
	/// Secondary comparison tooltip; whether it is assigned at Start decides if this instance is
	/// the main one.
	/// </summary>
	public ToolTip equipmentToolTip;

	/// <summary>
	/// Set once in Start, so assigning equipmentToolTip later does not change the role.
	/// </summary>
	private bool itsMainToolTip;

	public Text headerText;
	public Text subHeaderText;
	/// <summary>
	/// Parallel to socketGameObject by index: entry i is the icon inside socket object i.
	/// </summary>
	public Image[] socketSprite;
	
	public Text damageDefenseText;
	public Text damagePerSecondText;
	public Text shotsPerSecondText;
	public Text shotsAtOnceText;

	/// <summary>
	/// Parallel to statGameObject by index, filled from index 0 upward by SetStats.
	/// </summary>
	public Text[] statText;

	public Text descriptionText;
	public Text priceText;
	public Text hintText;

	public Image headerImage;

	public GameObject subHeaderGameObject;
	public GameObject[] socketGameObject;

	public GameObject delimiter1GameObject;

	public GameObject damageDefenseGameObject;
	public GameObject damagePerSecondGameObject;
	public GameObject shotsPerSecondGameObject;
	public GameObject shotsAtOnceGameObject;

	public GameObject delimiter2GameObject;

	public GameObject[] statGameObject;

	public GameObject delimiter3GameObject;

	public GameObject descriptionGameObject;
	public GameObject priceGameObject;
	public GameObject hintGameObject;

	private float itemHalfSize;

	private CanvasScaler cs;
	/// <summary>
	/// Reference canvas height divided by real screen height, e.g. 1080 reference on a 720 screen
	/// gives 1.5, so the 244-unit offset in SetPosition becomes about 162.7 pixels.
	/// </summary>
	private float screenScaleRatio;


	// Use this for initialization
	void Start () {

			if (equipmentToolTip != null) {
				itsMainToolTip = true;
			}
			else {
				itsMainToolTip = false;
			}
		// Overwrites any Inspector value with this object's own RectTransform.
		tooltipRectTransform = GetComponent<RectTransform>();


			// Requires a scene object named "Canvas" carrying a CanvasScaler; otherwise
			// GetComponent is called on null and Start throws.
			cs = GameObject.Find("Canvas").GetComponent<CanvasScaler>();
			screenScaleRatio = cs.referenceResolution.y / Screen.height;



		// Starts blank so no Inspector placeholder text is shown before the first hover.
		ClearToolTip();
	}


	public void ShowToolTipOnItem(UIItem item) {
		// A null item hides the whole panel; this is how the secondary tooltip disappears when the
		// matching equipment slot is empty.
		if (item == null) {
			gameObject.SetActive(false);
			return;
		}

		// The setters only switch sections on, so without this reset sections from the previously
		// shown item would stay visible.
		ClearToolTip();

		SetHeader(item);
		SetSubHeader(item);
		SetDamageDefense(item);
		SetStats(item);
		SetDescription(item);
		SetPrice(item);
		SetHint(item);
		// SetPosition runs last among the setters because, for the main tooltip, it activates and
		// fills the secondary one; the class check below runs after it so its hiding of the
		// secondary wins.
		SetPosition(item);

		// mark red to all inappropriate item types by player class
		switch (DataHolder.Instance.player.stats.playerClass) {
			case PlayerClass.warrior:
				if (item.itemType == ItemType.weapon) {
					if (item.itemSubType == ItemSubType.bow || item.itemSubType == ItemSubType.staff) {
						// Comparing a weapon this class cannot use is pointless, so the comparison
						// tooltip is hidden; the secondary tooltip itself has none.
						if (itsMainToolTip) equipmentToolTip.gameObject.SetActive(false);
						// Stays red until the next ClearToolTip resets the header to white.
						SetHeaderTextColorRed();
					}
				}
			break;
			case PlayerClass.rogue:
				if (item.itemType == ItemType.weapon) {
					if (item.itemSubType == ItemSubType.sword || item.itemSubType == ItemSubType.staff) {
						if (itsMainToolTip) equipmentToolTip.gameObject.SetActive(false);
						SetHeaderTextColorRed();
					}
				}
			break;
			case PlayerClass.wizard:
				if (item.itemType == ItemType.weapon) {
					if (item.itemSubType == ItemSubType.bow || item.itemSubType == ItemSubType.sword) {
						if (itsMainToolTip) equipmentToolTip.gameObject.SetActive(false);
						SetHeaderTextColorRed();
					}
				}
			break;
		}
	}

	private void SetHeaderTextColorRed() {
		headerText.color = Color.red;
	}



	void SetPosition(UIItem item) {

		// for EquipmentToolTip - not itemsMainToolTip: exit method
		if (!itsMainToolTip) {
			return;
		}

		// position for bottom right item position corner
		RectTransform itemRectTransform = item.gameObject.GetComponent<RectTransform>();
		// Uses the width for both axes. Example: an item 60 units wide at (400, 300) puts the
		// tooltip at (430, 330).
		itemHalfSize = itemRectTransform.sizeDelta.x / 2;
		tooltipRectTransform.position = new Vector3(itemRectTransform.position.x + itemHalfSize, itemRectTransform.position.y + itemHalfSize, 0);

		// not allow show in equipment tooltip - same as inventory position
		if (item.GetItemSlot().GetThisSlotParentSlotsScript().slotsType == InventorySlotType.equipmentSlotsScript) {
			return;
		}

		// relocate equipment secondary tooltip near possible equipment item
		equipmentToolTip.gameObject.GetComponent<RectTransform>().position = new Vector3(tooltipRectTransform.position.x + (244 / screenScaleRatio), tooltipRectTransform.position.y, 0);
		// activate secondary ToolTip
		equipmentToolTip.gameObject.SetActive(true);

		// Picks the equipped slot matching the hovered item's type; the secondary receives that
		// slot's item, and an empty slot yields null, which hides it.
		switch (item.itemType) {
			case ItemType.weapon:
				equipmentToolTip.ShowToolTipOnItem(equipmentSlotWeapon.GetSlotItem());
				break;
			case ItemType.armor:
				equipmentToolTip.ShowToolTipOnItem(equipmentSlotArmor.GetSlotItem());
				break;
			case ItemType.helm:
				equipmentToolTip.ShowToolTipOnItem(equipmentSlotHelm.GetSlotItem());
				break;
			case ItemType.gloves:
				equipmentToolTip.ShowToolTipOnItem(equipmentSlotGloves.GetSlotItem());
				break;
			case ItemType.boots:
				equipmentToolTip.ShowToolTipOnItem(equipmentSlotBoots.GetSlotItem());
				break;
			case ItemType.shield:
				equipmentToolTip.ShowToolTipOnItem(equipmentSlotShield.GetSlotItem());
				break;
			case ItemType.ring:
				equipmentToolTip.ShowToolTipOnItem(equipmentSlotRing.GetSlotItem());
				break;
			case ItemType.necklace:
				equipmentToolTip.ShowToolTipOnItem(equipmentSlotNecklace.GetSlotItem());
				break;
			default:
				// Types with no equipment slot, such as potions or quest items, get no comparison.
				equipmentToolTip.gameObject.SetActive(false);
			break;
		}

	}

	void ClearToolTip() {

		// Restores the neutral state every setter expects: empty texts, white header, empty socket
		// icons, hidden sections and a translucent grey header pad, which overrides SetHeader's
		// quality color. The hint section itself is never hidden and hintText is optional, since
		// only some tooltips carry one.
		headerText.text = string.Empty;
		headerText.color = Color.white;
		subHeaderText.text = string.Empty;

		for (int i = 0; i < socketSprite.Length; i++) {
			socketSprite[i].sprite = emptySocketSprite;
		}

		damageDefenseText.text = string.Empty;
		damagePerSecondText.text = string.Empty;
		shotsPerSecondText.text = string.Empty;
		shotsAtOnceText.text = string.Empty;

		for (int i = 0; i < statText.Length; i++) {
			statText[i].text = string.Empty;
		}

		descriptionText.text = string.Empty;
		priceText.text = string.Empty;
		if (hintText != null) {
			hintText.text = string.Empty;
		}

		for (int i = 0; i < socketGameObject.Length; i++) {
			socketGameObject[i].SetActive(false);
		}
		delimiter1GameObject.SetActive(false);

		damageDefenseGameObject.SetActive(false);
		damagePerSecondGameObject.SetActive(false);
		shotsPerSecondGameObject.SetActive(false);
		shotsAtOnceGameObject.SetActive(false);

		delimiter2GameObject.SetActive(false);

		for (int i = 0; i < statGameObject.Length; i++) {
			statGameObject[i].SetActive(false);
		}

		delimiter3GameObject.SetActive(false);

		descriptionGameObject.SetActive(false);
		priceGameObject.SetActive(false);
		
		// Header Colored Pad
		headerImage.color = new Color(0.2641509f, 0.2641509f, 0.2641509f, 0.4745098f);
	}

	/// <summary>
	/// Builds "&lt;quality&gt; &lt;type&gt;", e.g. rare armor of subtype lightarmor gives "Rare
	/// Light Armor". A quest item type replaces the whole string with "Quest Item" whatever the
	/// quality. A weapon or armor subtype not listed, or an unlisted item type, adds nothing and
	/// leaves only the quality word.
	/// </summary>
	private string GetItemTypeString(ItemQuality quality, ItemType itemType, ItemSubType itemSubType) {
		string tempString = string.Empty;
		
		switch(quality) {
		case ItemQuality.common:
			tempString = "Common";
			break;
		case ItemQuality.crap:
			tempString = "Low Quality";
			break;
		case ItemQuality.magic:
			tempString = "Magic";
			break;
		case ItemQuality.rare:
			tempString = "Rare";
			break;
		case ItemQuality.epic:
			tempString = "Epic";
			break;
		case ItemQuality.unique:
			tempString = "Unique";
			break;
		case ItemQuality.quest:
			tempString = "Quest Item";
			break;
		default:
			tempString = "Unknown Quality";
			break;
		}
		
		switch(itemType) {
		case ItemType.misc:
			tempString += " Item";
			break;
		case ItemType.weapon:
			switch(itemSubType) {
			case ItemSubType.sword:
				tempString += " Sword";
				break;
			case ItemSubType.bow:
				tempString += " Bow";
				break;
			case ItemSubType.staff:
				tempString += " Staff";
				break;
			}
			break;
		case ItemType.armor:
			switch(itemSubType) {
			case ItemSubType.heavyarmor:
				tempString += " Heavy Armor";
				break;
			case ItemSubType.mediumarmor:
				tempString += " Medium Armor";
				break;
			case ItemSubType.lightarmor:
				tempString += " Light Armor";
				break;
			}
			break;
		case ItemType.helm:
			tempString += " Helmet";
			break;
		case ItemType.gloves:
			tempString += " Gloves";
			break;
		case ItemType.boots:
			tempString += " Boots";
			break;
		case ItemType.shield:
			tempString += " Shield";
			break;
		case ItemType.ring:
			tempString += " Ring";
			break;
		case ItemType.necklace:
			tempString += " Necklace";
			break;
		case ItemType.potion:
			tempString += " Potion";
			break;
		case ItemType.quest:
			tempString = "Quest Item";
			break;
		case ItemType.magicSphere:
			tempString += " Sphere";
			break;
		case ItemType.RANDOM:
			tempString += " Unknown Type";
			break;
		}
		
		return tempString;
	}

	
	private void SetHeader(UIItem item) {

		// HeaderImage is the parent of UIItem - is SLOT - bgImage (outside bag) Colored Pad
		if (item.itemQuality != ItemQuality.crap
			&& item.itemQuality != ItemQuality.common
			&& item.transform.parent != null) 
		{
			// Common and low-quality items keep the grey pad; others copy the color of the parent
			// slot's highLight image when the parent is an InventorySlot that has one.
			InventorySlot myInvSlot = item.transform.parent.GetComponent<InventorySlot>();
			if (myInvSlot != null && myInvSlot.highLight != null) {
				headerImage.color = myInvSlot.highLight.color;
			}
		}

		headerText.text = item.itemName;
	}

	private void SetSubHeader(UIItem item) {

		if (item.socketCount > 0) {
			// Shows the first socketCount sockets and draws the first busySockets of them as
			// filled; e.g. socketCount 3 and busySockets 1 gives one busy and two empty icons. The
			// socket arrays are indexed directly, so they need at least socketCount entries, and
			// unfilled icons rely on ClearToolTip having reset them.
			for (int i = 0; i < item.socketCount; i++) {
				socketGameObject[i].SetActive(true);
				if (item.busySockets > i) {
					socketSprite[i].sprite = busySocketSprite;
				}
			}
		}

		subHeaderText.text = GetItemTypeString(item.itemQuality, item.itemType, item.itemSubType);
	}


	/// <summary>
	/// Delimiters 1 and 2 frame the damage/defense block and are shown only when that block has
	/// content.
	/// </summary>
	private void TurnOnDamageDefenseDelimiters() {
		delimiter1GameObject.SetActive(true);
		delimiter2GameObject.SetActive(true);
	}
	
	private void SetDamageDefense(UIItem item) {
			
		// NO DamageDefense delimiter items
		if (item.itemType == ItemType.magicSphere || item.itemType == ItemType.misc || item.itemType == ItemType.necklace || item.itemType == ItemType.potion || item.itemType == ItemType.quest || item.itemType == ItemType.RANDOM || item.itemType == ItemType.ring) {
			// These types never show a damage/defense block.
			return;
		}

		if (item.itemType == ItemType.weapon) { // Weapon Section incl. "DPS" etc.

			TurnOnDamageDefenseDelimiters();

			damageDefenseGameObject.SetActive(true);
			damageDefenseText.text = "Damage: <color=orange> " + Mathf.Ceil(item.GetStatValueByType(ItemMagicStatsType.Damage)) + " </color>";

			damagePerSecondGameObject.SetActive(true);
			// FireRate is the time between shots, so shots per second is 1 / FireRate and damage
			// per second is ceil(Damage / FireRate). Example: Damage 10, FireRate 0.4 gives 2.5
			// shots and 25 damage per second.
			float fireRateValue = item.GetStatValueByType(ItemMagicStatsType.FireRate); // in seconds
			// A FireRate of zero or below would divide by zero, so fallback text is shown instead.
			if (fireRateValue > 0) {
				damagePerSecondText.text = "Damage per Second: " + Mathf.Ceil((1 / fireRateValue) * item.GetStatValueByType(ItemMagicStatsType.Damage));
			} else {
				damagePerSecondText.text = "Fire rate = 0. Unknown error.";
			}

			shotsPerSecondGameObject.SetActive(true);
			if (fireRateValue > 0) {
				shotsPerSecondText.text = "Shots per Second: " + (1 / fireRateValue).ToString("F1", CultureInfo.InvariantCulture);
			} else {
				shotsPerSecondText.text = "Sorry =)";
			}
			
			shotsAtOnceGameObject.SetActive(true);
			shotsAtOnceText.text = "Shots at Once: " + ((int) item.GetStatValueByType(ItemMagicStatsType.BulletAtOnce));

		} else {
			// Armor, helm, gloves, boots and shield show Defense here only when the item actually
			// has that stat.
			if (item.HasStat(ItemMagicStatsType.Defense)) {

				TurnOnDamageDefenseDelimiters();

				damageDefenseGameObject.SetActive(true);
				damageDefenseText.text = "Defense: <color=orange> " + Mathf.Ceil(item.GetStatValueByType(ItemMagicStatsType.Defense)) + " </color>";
			}
		}
	}

	private void SetStats(UIItem item) {
		
		if (item.stats.Count > 0) {
			bool statSetted = false;
			int statIndex = 0;
			// Floored by default integer
			float itemStatValue = 0f;
			string statByItemString = string.Empty;

			// Each shown stat takes the next free row, so skipped stats leave no gaps. Damage,
			// BulletAtOnce and FireRate are skipped for weapons, and Defense is skipped for armor,
			// helm, gloves, boots and shield, because SetDamageDefense already displays them.
			for (int i = 0; i < item.stats.Count; i++) {

				// The row gets the stat name before it is known whether the stat is shown; an
				// unshown stat leaves the row hidden and the next stat overwrites it.
				statText[statIndex].text = item.stats[i].GetNameString() + ": ";			

				itemStatValue = item.stats[i].GetStatValue();
				switch (item.stats[i].statType) {
					case ItemMagicStatsType.Strength:
					case ItemMagicStatsType.Vitality:
					case ItemMagicStatsType.Swiftness:
					case ItemMagicStatsType.Agility:
					case ItemMagicStatsType.Recovery:
					case ItemMagicStatsType.Wisdom:
					case ItemMagicStatsType.MaximumHealth: case ItemMagicStatsType.MaximumMana:
						statByItemString = Mathf.Floor(itemStatValue).ToString();
						statSetted = true;
						break;

					case ItemMagicStatsType.Damage: case ItemMagicStatsType.BulletAtOnce:
						if (item.itemType != ItemType.weapon) {
							statByItemString = Mathf.Floor(itemStatValue).ToString();
							statSetted = true;
						}
						break;
						
					case ItemMagicStatsType.FireRate:
						if (item.itemType != ItemType.weapon) {
							statByItemString = itemStatValue.ToString("F1", CultureInfo.InvariantCulture);
							statSetted = true;
						}
						break;
						
					case ItemMagicStatsType.RANDOM:
					case ItemMagicStatsType.HealthRegen: case ItemMagicStatsType.ManaRegen:
					case ItemMagicStatsType.MovementSpeed:
						statByItemString = itemStatValue.ToString("F1", CultureInfo.InvariantCulture);
						statSetted = true;
						break;
						
					case ItemMagicStatsType.Defense:
						if (item.itemType == ItemType.magicSphere || item.itemType == ItemType.misc || item.itemType == ItemType.necklace || item.itemType == ItemType.potion || item.itemType == ItemType.quest || item.itemType == ItemType.RANDOM || item.itemType == ItemType.ring || item.itemType == ItemType.weapon) {
							statByItemString = Mathf.Floor(itemStatValue).ToString();
							statSetted = true;
						}
						break;
						
					case ItemMagicStatsType.CriticalDamage: case ItemMagicStatsType.CriticalChance:
					case ItemMagicStatsType.MaximumHealthPercent: case ItemMagicStatsType.MaximumManaPercent:
					case ItemMagicStatsType.ExperienceGain: case ItemMagicStatsType.MagicFind:
						statByItemString = itemStatValue.ToString("F1", CultureInfo.InvariantCulture) + "%";
						statSetted = true;
						break;
					default:
						// Unknown stat types never set statSetted, so this text is built but never
						// displayed.
						statByItemString = itemStatValue.ToString("F1", CultureInfo.InvariantCulture) + " (unknown type)";
						break;
				}

				if (statSetted) {
					statText[statIndex].text += statByItemString;
					statGameObject[statIndex].SetActive(true);
					statIndex++;
					statSetted = false;
				
					// not all UITexts on ToolTip Object defined in Inspector
					if (statIndex > 11 && i < item.stats.Count - 1) {
						statText[statIndex - 1].text = "TOO MANY STATS: " + item.stats.Count.ToString();
						break;
					}
				}
			}
		}
	}

	private void SetDescription(UIItem item) {

		// implicit description delimiter - after Stats
		if (statGameObject[0].activeSelf) {
			// Must run after SetStats: an active first stat row means at least one stat was
			// printed, which is when the description delimiter is shown.
			delimiter3GameObject.SetActive(true);
		}

			if (item.description != string.Empty) {
				descriptionGameObject.SetActive(true);
				descriptionText.text = item.description;
			}
	}

	private void SetPrice(UIItem item) {
		// Quest items show no price.
		if (item.itemType == ItemType.quest) {
			return;
		}

		priceGameObject.SetActive(true);
		priceText.text = "Gold Price: " + item.price;
	}
	
	private void SetHint(UIItem item) {
		
		// not connected case - tooltip for main and equipments - when hint only in main tooltip
		if (hintText == null) {
			return;
		}
		
		// The hint depends on the kind of slot holding the item; types not listed keep the text
		// emptied by ClearToolTip.
		switch (item.GetItemSlotType()) {
			case InventorySlotType.none:
				hintText.text = string.Empty;
				break;
			case InventorySlotType.playerInventorySlot:
				hintText.text = "Drag, RightMouse, DoubleClick\r\nMiddleMouse";
				break;
			case InventorySlotType.bagSlot:
				hintText.text = "Drag, RightMouse to take";
				break;
			case InventorySlotType.shopSlot:
				hintText.text = "Drag, RightMouse to buy";
				break;
			case InventorySlotType.stashSlot:
				hintText.text = "Drag, RightMouse to take";
				break;
			case InventorySlotType.weaponSlot:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.armorSlot:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.helmSlot:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.glovesSlot:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.bootsSlot:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.shieldSlot:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.ringSlot:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.necklaceSlot:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.craftResultSlot:
				hintText.text = "Drag, RightMouse to take";
				break;
			case InventorySlotType.socketWorksSlot:
				hintText.text = "Drag, RightMouse to take";
				break;
			case InventorySlotType.putMagicSphereSlot:
				hintText.text = "Drag, RightMouse to take";
				break;
			case InventorySlotType.showMagicSphereSlot:
				hintText.text = "?";
				break;
			case InventorySlotType.enchantSlot:
				hintText.text = "Drag, RightMouse to take";
				break;
			case InventorySlotType.enchantWithSlot:
				hintText.text = "Drag, RightMouse to take";
				break;
			case InventorySlotType.equipmentSlotsScript:
				hintText.text = "Drag, RightMouse to unequip";
				break;
			case InventorySlotType.sharedStashSlot:
				hintText.text = "Drag, RightMouse to take";
				break;
			default:
				break;
		}
	}
}
