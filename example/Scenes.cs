/*
 * Builds the Menu, Game and Wheel scene hierarchies in code and registers each builder with
 * EngineHost under its scene name, which is the name the scene command loads. Each builder creates
 * objects through Build, fills the component fields the game scripts read, wires button, slider
 * and field events to named methods with Build.Call, and turns template objects into prefabs with
 * EngineHost.MakePrefab. Sprites, clips, skins and mixers are static fields that every build
 * shares. Inside Game the order matters: the log comes before the player, the windows and tooltips
 * before the managers, and the HUD and equipment before the player, while pools, dungeon and world
 * come last.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Builds the Menu, Game and Wheel scenes as the Unity scenes hold them: every object, child
	/// name and field the scripts look up or are given, prefabs as assets, buttons and fields wired
	/// to the methods they call.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Must run before EngineHost.LoadScene is asked for any of these three names.
		/// </summary>
		public static void Register()
		{
			EngineHost.RegisterScene("Menu", Menu);
			EngineHost.RegisterScene("Game", Game);
			EngineHost.RegisterScene("Wheel", Wheel);
		}

		/// <summary>
		/// These are built once, when the class is first used, and then reused, so every scene
		/// build shares the same sprite, clip, skin and mixer objects.
		/// </summary>
		static readonly Sprite buttonSprite = Build.Sprite("Button");
		static readonly Sprite pressedSprite = Build.Sprite("ButtonPressed");
		static readonly AudioClip putItemSound = Build.Clip("PutItem");
		static readonly AudioClip buySellSound = Build.Clip("BuySell");
		static readonly AudioClip wrongSound = Build.Clip("Wrong");
		/// <summary>
		/// The same list goes to SkinManager and to LoadGameMenu, so index i is the same skin in
		/// both.
		/// </summary>
		static readonly List<Sprite> skins = new List<Sprite> { Build.Sprite("Skin0"), Build.Sprite("Skin1"), Build.Sprite("Skin2") };
		static readonly AudioMixer soundsMixer = Mixer("Sounds");
		static readonly AudioMixer musicMixer = Mixer("Music");

		static RectTransform Canvas()
		{
			// Centred on the screen and exactly as large as it.
			RectTransform canvas = Build.Rect("Canvas", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height,
				typeof(UnityEngine.UI.Canvas), typeof(CanvasScaler), typeof(CanvasDDL));
			// A reference resolution equal to the screen size keeps the scaler's factor at one.
			canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
			return canvas;
		}

		static void EventSystem()
		{
			Build.Object("EventSystem", null, typeof(UnityEngine.EventSystems.EventSystem), typeof(EventSystemDDL));
		}

		/// <summary>
		/// The windows manager plays its three sounds through an AudioSource on its own object, and
		/// the dialog passed in becomes its dialog window. SkinManager is created alongside it with
		/// the shared skins.
		/// </summary>
		static WindowsManager Managers(WindowScript dialog)
		{
			WindowsManager windows = Build.Object("WindowsManager", null, typeof(AudioSource), typeof(WindowsManager)).GetComponent<WindowsManager>();
			windows.dialogWindow = dialog;
			windows.audioSource = windows.GetComponent<AudioSource>();
			windows.putItemSound = putItemSound;
			windows.buySellSound = buySellSound;
			windows.wrongSound = wrongSound;
			Build.Object("SkinManager", null, typeof(SkinManager)).GetComponent<SkinManager>().allSkins = skins;
			return windows;
		}

		/// <summary>
		/// sharedStashText may be null, as in Menu, where no shared stash label exists.
		/// </summary>
		static LoadSaveManager LoadSaveManager(Text sharedStashText)
		{
			LoadSaveManager saves = Build.Object("LoadSaveManager", null, typeof(LoadSaveManager)).GetComponent<LoadSaveManager>();
			saves.sharedStashText = sharedStashText;
			// The item every saved item is made from: its first child is the count label.
			RectTransform item = Build.Rect("BaseItem", null, 0, 0, 40, 40, typeof(Image), typeof(UIItem));
			Build.Label("CountText", item, 12, -12, "1", 20, 14);
			// The template has no parent and is made a prefab before the manager receives it as
			// baseItemPrefab.
			EngineHost.MakePrefab(item.gameObject);
			saves.baseItemPrefab = item.gameObject;
			return saves;
		}

		static WindowScript Dialog(Transform canvas)
		{
			// The dialog starts hidden; its YesButton and NoButton call ClickYes and ClickNo on
			// the DialogWindow.
			RectTransform rt = Build.Rect("Dialog", canvas, 0, 0, 400, 200, typeof(Image), typeof(WindowScript), typeof(DialogWindow));
			DialogWindow dialog = rt.GetComponent<DialogWindow>();
			// Twice the screen in each direction, so the blocker still covers the whole screen
			// when measured from the dialog's centre.
			dialog.screenBlocker = Build.Image("ScreenBlocker", rt, 0, 0, Screen.width * 2, Screen.height * 2).rectTransform;
			dialog.dialogImage = Build.Image("DialogImage", rt, -150, 20, 40, 40);
			dialog.dialogText = Build.Label("DialogText", rt, 30, 20, "", 300, 60);
			Build.Button("YesButton", rt, -70, -60, "Yes", dialog, "ClickYes");
			Build.Button("NoButton", rt, 70, -60, "No", dialog, "ClickNo");
			rt.gameObject.SetActive(false);
			// Callers get the WindowScript on the same object, not the DialogWindow.
			return rt.GetComponent<WindowScript>();
		}

		static WindowScript Settings(Transform canvas, WindowsManager windows)
		{
			WindowScript window = Build.Window("Settings", canvas, 0, 0, 520, 440, "Settings", false);
			SettingsWindowScript settings = window.gameObject.AddComponent<SettingsWindowScript>();
			// The tab order is both the index passed to OpenSubWindow and the order of subWindows,
			// so tab i opens subWindows[i].
			string[] tabs = { "System", "Sounds", "Keys" };
			GameObject[] subWindows = new GameObject[tabs.Length];
			for (int i = 0; i < tabs.Length; i++)
			{
				Build.Button(tabs[i] + "Tab", window.transform, -130 + 130 * i, 170, tabs[i], settings, "OpenSubWindow", i);
				subWindows[i] = Build.Rect(tabs[i], window.transform, 0, -30, 500, 340).gameObject;
			}
			settings.subWindows = subWindows;

			Transform system = subWindows[0].transform;
			// The resolution list is left empty here; only the quality list gets options, from
			// QualitySettings.names.
			settings.resolutionDropDown = Dropdown("Resolution", system, 100, settings, "SetResolution");
			settings.fullScreenToggle = Build.Rect("FullScreen", system, 0, 50, 200, 30, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
			Build.Label("Label", settings.fullScreenToggle.transform, 0, 0, "Full screen");
			Build.Call(settings.fullScreenToggle.onValueChanged, settings, "SetFullScreen");
			settings.qualityDropDown = Dropdown("Quality", system, 0, settings, "SetQuality");
			settings.qualityDropDown.AddOptions(new List<string>(QualitySettings.names));

			Transform sounds = subWindows[1].transform;
			settings.soundsMixer = soundsMixer;
			settings.musicMixer = musicMixer;
			Volume("SoundsVolume", sounds, 60, settings, "SetSoundsVolume");
			Volume("MusicVolume", sounds, -20, settings, "SetMusicVolume");

			Transform keys = subWindows[2].transform;
			ControlsDefine controls = keys.gameObject.AddComponent<ControlsDefine>();
			controls.normalButtonSprite = buttonSprite;
			controls.waitingButtonSprite = pressedSprite;
			controls.windowsManager = windows;
			// The order of these names is the index each key button passes to WantToDefineButton
			// and its slot in menuButtons.
			string[] names = { "Forward", "Back", "Left", "Right", "Heal", "ManaHeal", "Inventory", "PlayerStats", "Use", "Space" };
			controls.menuButtons = new Button[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				// Two columns of five: indices 0 to 4 go left and 5 to 9 go right, in rows 45
				// apart from y 130. ManaHeal, index 5, tops the right column, and Use, index 8,
				// sits at 130 - 3 * 45 = -5.
				Build.Label(names[i] + "Label", keys, i < 5 ? -170 : 90, 130 - i % 5 * 45, names[i], 120);
				controls.menuButtons[i] = Build.Button(names[i] + "Key", keys, i < 5 ? -50 : 210, 130 - i % 5 * 45, "", controls, "WantToDefineButton", i, 100);
			}
			Build.Button("Defaults", keys, 0, -130, "Defaults", controls, "SetDefaultButtons");
			return window;
		}

		/// <summary>
		/// A 200 by 30 dropdown whose caption is a child named Label and whose changes go to the
		/// named method on the target.
		/// </summary>
		static Dropdown Dropdown(string name, Transform parent, float y, UnityEngine.Object target, string method)
		{
			Dropdown dropdown = Build.Rect(name, parent, 0, y, 200, 30, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
			dropdown.captionText = Build.Label("Label", dropdown.transform, 0, 0, "");
			Build.Call(dropdown.onValueChanged, target, method);
			return dropdown;
		}

		/// <summary>
		/// Plain named mixers, one for sounds and one for music, handed to the settings window.
		/// </summary>
		static AudioMixer Mixer(string name)
		{
			AudioMixer mixer = new AudioMixer();
			mixer.name = name;
			return mixer;
		}

		static void Volume(string name, Transform parent, float y, UnityEngine.Object target, string method)
		{
			UnityEngine.UI.Slider slider = Build.Rect(name, parent, 40, y, 300, 20, typeof(Image), typeof(UnityEngine.UI.Slider)).GetComponent<UnityEngine.UI.Slider>();
			// Sliders run from -80 to 0 and report each change to the named setter.
			slider.minValue = -80;
			slider.maxValue = 0;
			// The label sits to the slider's left and shows the slider's object name.
			Build.Label("Label", slider.transform, -220, 0, name, 120);
			Build.Call(slider.onValueChanged, target, method);
		}

		// ---------------------------------------------------------------- Menu

		static void Menu()
		{
			// All three panels sit centred on the same canvas. The new-game and load-game panels
			// are hidden at the end, so only MainMenu shows at the start.
			RectTransform canvas = Canvas();
			RectTransform main = Build.Rect("MainMenu", canvas, 0, 0, 400, 300);
			RectTransform newGame = Build.Rect("NewGameMenu", canvas, 0, 0, 600, 500);
			RectTransform loadGame = Build.Rect("LoadGameMenu", canvas, 0, 0, 600, 600);
			WindowScript dialog = Dialog(canvas);
			WindowsManager windows = Managers(dialog);
			WindowScript settings = Settings(canvas, windows);

			Build.Label("Title", main, 0, 120, "Dungeon Shooter");
			// Buttons built with no target get their clicks from Switch instead.
			Switch(Build.Button("NewGameButton", main, 0, 60, "New Game", null, null), newGame, main);
			Switch(Build.Button("LoadGameButton", main, 0, 10, "Load Game", null, null), loadGame, main);
			// OpenWindow receives MainMenu's object as its argument.
			Build.Button("SettingsButton", main, 0, -40, "Settings", settings, "OpenWindow", main.gameObject);

			NewGameMenu menu = newGame.gameObject.AddComponent<NewGameMenu>();
			menu.inputField = Build.Rect("NameField", newGame, 0, 180, 260, 30, typeof(Image), typeof(InputField)).GetComponent<InputField>();
			Build.Call(menu.inputField.onValueChanged, menu, "OnNameValueChanged");
			Build.Button("RandomNameButton", newGame, 200, 180, "Random", menu, "ClickSetRandomName");
			// The class buttons pass 0, 1 and 2 for warrior, wizard and rogue; the menu keeps
			// their Images along with the normal and pressed sprites.
			menu.warriorButton = Build.Button("WarriorButton", newGame, -150, 80, "Warrior", menu, "ClickClassButton", 0).GetComponent<Image>();
			menu.wizardButton = Build.Button("WizardButton", newGame, 0, 80, "Wizard", menu, "ClickClassButton", 1).GetComponent<Image>();
			menu.rogueButton = Build.Button("RogueButton", newGame, 150, 80, "Rogue", menu, "ClickClassButton", 2).GetComponent<Image>();
			menu.normalSprite = buttonSprite;
			menu.pressedSprite = pressedSprite;
			menu.errorMessageText = Build.Label("ErrorText", newGame, 0, 130, "");
			menu.errorMessageText.gameObject.SetActive(false);
			menu.PlayButton = Build.Button("PlayButton", newGame, 80, -180, "Play", menu, "ClickPlayButton");
			Switch(Build.Button("BackButton", newGame, -80, -180, "Back", null, null), main, newGame);
			newGame.gameObject.SetActive(false);

			LoadGameMenu load = loadGame.gameObject.AddComponent<LoadGameMenu>();
			load.savedGamesContentTransform = Build.Rect("SavedGames", loadGame, 0, 40, 500, 420);
			// The saved-game entry is a template with no parent that is made a prefab; each copy
			// routes its click to its own SavedGameButton.
			RectTransform savedButton = Build.Rect("SavedGameButton", null, 0, 0, 480, 70, typeof(Image), typeof(Button), typeof(SavedGameButton));
			Build.Label("Text", savedButton, 30, 0, "", 400, 66);
			// The image ignores raycasts so that a click on it lands on the button beneath.
			Build.Image("Image", savedButton, -210, 0, 50, 50).raycastTarget = false;
			Build.Call(savedButton.GetComponent<Button>().onClick, savedButton.GetComponent<SavedGameButton>(), "ClickSavedGameButton");
			EngineHost.MakePrefab(savedButton.gameObject);
			load.savedGameButtonPrefab = savedButton.gameObject;
			load.playButton = Build.Button("PlayButton", loadGame, 150, -250, "Play", load, "ClickPlayButton");
			load.deleteButton = Build.Button("DeleteButton", loadGame, 0, -250, "Delete", load, "ClickDeleteButton");
			load.allSkins = skins;
			Switch(Build.Button("BackButton", loadGame, -150, -250, "Back", null, null), main, loadGame);
			loadGame.gameObject.SetActive(false);

			EventSystem();
			// Menu has no shared stash label, so the manager gets null.
			LoadSaveManager(null);
			Build.Object("ScenesChanger", null, typeof(ScenesChanger));
		}

		// A menu button that shows one panel and hides another.
		static void Switch(Button button, Transform show, Transform hide)
		{
			// Listeners run in the order added, so the target panel is shown before the current
			// one is hidden.
			Build.Call(button.onClick, show.gameObject, "SetActive", true);
			Build.Call(button.onClick, hide.gameObject, "SetActive", false);
		}

		// ---------------------------------------------------------------- Wheel

		static void Wheel()
		{
			// The shader is registered first because the motion-vector material below is fetched
			// by that same name.
			EngineHost.AddShader("Hidden/Post FX/Motion Vectors");
			GameObject camera = Build.Object("Main Camera", null, new Vector3(0, 0, -10), typeof(Camera));
			// Tagged so that Camera.main finds it.
			camera.tag = "MainCamera";
			GameObject wheel = Build.Object("Wheel", null, typeof(Rigidbody), typeof(ExampleWheelController));
			ExampleWheelController controller = wheel.GetComponent<ExampleWheelController>();
			controller.acceleration = 50f;
			controller.motionVectorRenderer = Build.Object("MotionVectors", wheel.transform, typeof(Renderer)).GetComponent<Renderer>();
			controller.motionVectorRenderer.sharedMaterial = new MaterialFactory().Get("Hidden/Post FX/Motion Vectors");
		}

		// ---------------------------------------------------------------- Game

		static readonly Vector3 playerStart = new Vector3(-12, 8, 0);

		static void Game()
		{
			RectTransform canvas = Canvas();
			GameObject canvasObject = canvas.gameObject;

			// HUD
			Text fps = Build.Label("FpsText", canvas, -700, 430, "FPS");
			// Potion counters sit at the bottom left. The three bars stack 20 apart from y -380
			// and are later handed to PlayerUI.
			PotionsDisplay healthPotions = Potions("HealthPotions", canvas, -740);
			PotionsDisplay manaPotions = Potions("ManaPotions", canvas, -680);
			Slider healthBar = Bar("HealthBar", canvas, -380);
			Slider manaBar = Bar("ManaBar", canvas, -400);
			Slider xpBar = Bar("XpBar", canvas, -420);
			GameObject invulnerable = Build.Label("Invulnerable", canvas, 0, 400, "INVULNERABLE").gameObject;
			// Handed to the player as invulIndicator; it starts hidden.
			invulnerable.SetActive(false);

			RectTransform map = Build.Rect("MiniMap", canvas, 660, 300, 256, 256);
			MiniMap miniMap = map.gameObject.AddComponent<MiniMap>();
			Image mapImage = Build.Image("MapImage", map, 0, 0, 256, 256);
			// The map image and the fog ignore raycasts, so they never catch clicks meant for the
			// world.
			mapImage.raycastTarget = false;
			miniMap.miniMapImageTransform = mapImage.transform;
			miniMap.fogRawImage = Build.Rect("Fog", map, 0, 0, 256, 256, typeof(RawImage)).GetComponent<RawImage>();
			miniMap.fogRawImage.raycastTarget = false;
			miniMap.brushTexture = new Texture2D(64, 64);

			// Log lines come before the player, who writes to it.
			RectTransform log = Build.Rect("Log", canvas, -560, -260, 460, 240, typeof(LogWindow));
			for (int i = 0; i < 8; i++)
			{
				Text line = Build.Label("Line" + i, log, 0, 105 - i * 30, "", 440, 26);
				line.gameObject.AddComponent<LogString>();
				line.gameObject.SetActive(false);
			}

			// Windows
			WindowScript inventory = Build.Window("Inventory", canvas, 560, -40, 380, 300, "Inventory", false);
			// The inventory's Gold label is given to PlayerUI later as goldInventoryText.
			SlotsScript inventorySlots = Build.Slots(inventory, InventorySlotType.playerInventorySlot, 40, 8, 0);
			Text gold = Build.Label("Gold", inventory.transform, 0, -130, "0");

			WindowScript character = Build.Window("Character", canvas, -560, 40, 300, 300, "Character", false);
			SlotsScript equipment = Equipment(character);

			WindowScript statsWindow = Build.Window("PlayerStats", canvas, -200, 0, 300, 700, "Player Stats", false);
			WindowScript stash = Build.Window("Stash", canvas, -100, 150, 380, 300, "Stash", false);
			Build.Slots(stash, InventorySlotType.stashSlot, 40, 8, 0);
			WindowScript sharedStash = Build.Window("SharedStash", canvas, -100, -150, 380, 300, "Shared Stash", false);
			Build.Slots(sharedStash, InventorySlotType.sharedStashSlot, 40, 8, 10);
			// This label is the shared stash's gold text, handed to LoadSaveManager as
			// sharedStashText.
			Text sharedGold = Build.Label("GoldText", sharedStash.transform, -120, -130, "0", 100);
			WindowScript shop = Build.Window("Shop", canvas, 140, 150, 380, 300, "Shop", false);
			SlotsScript shopSlots = Build.Slots(shop, InventorySlotType.shopSlot, 20, 8, 0);
			string[] wares = { "Weapon/Sword/WarSword", "Weapon/Staff/OakStaff", "Weapon/Bow/HuntingBow", "Armor/LeatherArmor", "Helm/IronHelm",
				"Ring/CopperRing", "Potion/StrengthPotion", "Potion/VitalityPotion", "MagicSphere/DamageSphere" };
			// The wares fill the first shop slots in list order; there must be no more wares than
			// shopSlots.slots holds, or the indexing throws.
			for (int i = 0; i < wares.Length; i++) Build.Item(wares[i], shopSlots.slots[i]);

			WindowScript dialog = Dialog(canvas);
			// The equipment tooltip is built first, with no hint line; the main tooltip then keeps
			// a reference to it.
			ToolTip equipmentToolTip = ToolTip("EquipmentToolTip", canvas, null, equipment);
			ToolTip toolTip = ToolTip("ToolTip", canvas, equipmentToolTip, equipment);

			CombatTextController combatText = Build.Object("CombatText", canvas, typeof(CombatTextController)).GetComponent<CombatTextController>();
			combatText.canv = canvas;
			// The combat text template has no parent, does not catch raycasts and is made a
			// prefab; the controller is also given the canvas.
			RectTransform combatTextPrefab = Build.Rect("CombatTextItem", null, 0, 0, 80, 30, typeof(Text), typeof(CombatText));
			combatTextPrefab.GetComponent<Text>().raycastTarget = false;
			EngineHost.MakePrefab(combatTextPrefab.gameObject);
			combatText.combatTextPrefab = combatTextPrefab.gameObject;

			// The bag window is a template: it is built without a parent, made a prefab and passed
			// to the windows manager as bagWindowPrefab. Its Take All button calls TakeAllClick on
			// the window itself.
			WindowScript bagWindow = Build.Window("BagWindow", null, 0, 0, 160, 200, "Bag", true);
			Build.Slots(bagWindow, InventorySlotType.bagSlot, 9, 3, 0);
			Build.Button("TakeAllButton", bagWindow.transform, 0, -80, "Take All", bagWindow, "TakeAllClick");
			EngineHost.MakePrefab(bagWindow.gameObject);

			// Managers (after the canvas, so the tooltips start before the windows manager hides them)
			WindowsManager windows = Managers(dialog);
			// Settings needs the windows manager for its key bindings, so it is built right after
			// Managers.
			WindowScript settings = Settings(canvas, windows);
			windows.inventoryWindow = inventory;
			windows.characterWindow = character;
			windows.playerStatsWindow = statsWindow;
			windows.stashWindow = stash;
			windows.sharedStashWindow = sharedStash;
			windows.shopWindow = shop;
			windows.bagWindowPrefab = bagWindow.gameObject;
			windows.canvas = canvas;
			windows.toolTip = toolTip;

			LoadSaveManager saves = LoadSaveManager(sharedGold);
			// The two SaveButton objects share a name but not a parent, so their Find paths
			// differ.
			Build.Button("SaveButton", sharedStash.transform, 40, -130, "Save", saves, "SaveSharedStash", null, 80);
			Build.Button("LoadButton", sharedStash.transform, 140, -130, "Load", saves, "LoadSharedStash", null, 80);
			Build.Button("SaveButton", canvas, 740, 60, "Save", saves, "SaveGame");
			// Each window's OpenWindow receives the canvas object as its argument.
			Build.Button("StashButton", canvas, 740, 20, "Stash", stash, "OpenWindow", canvasObject);
			Build.Button("SharedStashButton", canvas, 740, -20, "Shared stash", sharedStash, "OpenWindow", canvasObject);
			Build.Button("SettingsButton", canvas, 740, -60, "Settings", settings, "OpenWindow", canvasObject);

			EventSystem();
			ItemGenerator generator = Build.Object("ItemGenerator", null, typeof(ItemGenerator)).GetComponent<ItemGenerator>();
			generator.randomSetup = Build.Asset<sRandomSetup>("RandomSetup");
			BulletManager bullets = Build.Object("BulletManager", null, typeof(BulletManager)).GetComponent<BulletManager>();
			bullets.materials = new List<Material>();
			// One material per GlowColor name, so each material's position in the list follows the
			// enum's name order.
			foreach (string colour in Enum.GetNames(typeof(GlowColor))) bullets.materials.Add(new Material((Shader)null) { name = "Glow " + colour });
			ParticleManager particles = Build.Object("Particles", null, typeof(ParticleManager)).GetComponent<ParticleManager>();
			// Likewise, there is one splash system and one sparkle system per ParticleColor name,
			// in the same order.
			particles.splashParticles = ParticleSystems("Splash", particles.transform);
			particles.sparkleParticles = ParticleSystems("Sparkle", particles.transform);

			// Camera rig with the main camera; the rig follows the player.
			GameObject rig = Build.Object("CameraRig", null, playerStart, typeof(CameraController));
			GameObject camera = Build.Object("Main Camera", rig.transform, new Vector3(0, 0, -10), typeof(Camera));
			camera.tag = "MainCamera";

			// The player needs the HUD parts and equipment slots built above.
			Player player = Player(equipment, fps, healthPotions, manaPotions, invulnerable);
			PlayerUI ui = player.GetComponent<PlayerUI>();
			ui.xpBar = xpBar;
			ui.mainHealthBar = healthBar;
			ui.mainManaBar = manaBar;
			// Stat texts are created after PlayerUI exists, because StatTexts writes into its
			// fields.
			StatTexts(ui, statsWindow.transform);
			ui.goldInventoryText = gold;

			// Pools, dungeon and world are built last, after the player and the managers.
			Pools();
			Dungeon(mapImage);
			World();
		}

		static PotionsDisplay Potions(string name, Transform canvas, float x)
		{
			// The root Image and Button take the clicks; Player later wires the button to its
			// potion method.
			RectTransform rt = Build.Rect(name, canvas, x, -410, 50, 60, typeof(Image), typeof(Button), typeof(PotionsDisplay));
			// The icon sprite has the same name as the display.
			Build.Image("Image", rt, 0, 0, 40, 40, Build.Sprite(name)).raycastTarget = false;
			Build.Label("CountText", rt, 12, -14, "0", 24);
			Build.Label("ButtonText", rt, -14, 20, "", 24);
			return rt.GetComponent<PotionsDisplay>();
		}

		// The game's own bar: the stripe moves by the share of the maximum.
		static Slider Bar(string name, Transform canvas, float y)
		{
			RectTransform rt = Build.Rect(name, canvas, -300, y, 300, 16, typeof(Slider));
			Slider bar = rt.GetComponent<Slider>();
			// The stripe and the text both span the bar's full 300 by 16 size.
			bar.sliderRect = Build.Rect("Stripe", rt, 0, 0, 300, 16);
			bar.text = Build.Label("Text", rt, 0, 0, "", 300, 16);
			return bar;
		}

		static SlotsScript Equipment(WindowScript character)
		{
			// Eight slots are placed from the layout table, whose entries are name, slot type, x
			// and y.
			RectTransform panel = Build.Rect("SlotsPanel", character.transform, 0, -10, 260, 240);
			SlotsScript slots = Build.Rect("Slots", panel, 0, 0, 260, 240, typeof(SlotsScript)).GetComponent<SlotsScript>();
			slots.slotsType = InventorySlotType.equipmentSlotsScript;
			slots.warriorWeaponSlot = Build.Sprite("SwordSlot");
			slots.rogueWeaponSlot = Build.Sprite("BowSlot");
			slots.wizardWeaponSlot = Build.Sprite("StaffSlot");
			(string, InventorySlotType, float, float)[] layout =
			{
				("HelmSlot", InventorySlotType.helmSlot, 0, 90), ("NecklaceSlot", InventorySlotType.necklaceSlot, 60, 90),
				("WeaponSlot", InventorySlotType.weaponSlot, -80, 20), ("ArmorSlot", InventorySlotType.armorSlot, 0, 20),
				("ShieldSlot", InventorySlotType.shieldSlot, 80, 20), ("GlovesSlot", InventorySlotType.glovesSlot, -80, -50),
				("RingSlot", InventorySlotType.ringSlot, 80, -50), ("BootsSlot", InventorySlotType.bootsSlot, 0, -90)
			};
			// slots follows layout order, but SlotOf and the tooltips find slots by type, not by
			// position.
			slots.slots = new InventorySlot[layout.Length];
			for (int i = 0; i < layout.Length; i++)
				slots.slots[i] = Build.Slot(layout[i].Item1, slots.transform, layout[i].Item3, layout[i].Item4, layout[i].Item2);
			return slots;
		}

		static InventorySlot SlotOf(SlotsScript equipment, InventorySlotType type)
		{
			// Returns null when no slot has that type.
			return Array.Find(equipment.slots, s => s.slotType == type);
		}

		static ToolTip ToolTip(string name, Transform canvas, ToolTip equipmentToolTip, SlotsScript equipment)
		{
			// The tooltip ignores raycasts so it does not block the pointer beneath it.
			RectTransform rt = Build.Rect(name, canvas, 0, 0, 240, 420, typeof(Image), typeof(ToolTip));
			rt.GetComponent<Image>().raycastTarget = false;
			ToolTip tip = rt.GetComponent<ToolTip>();
			tip.equipmentToolTip = equipmentToolTip;
			tip.equipmentSlotRing = SlotOf(equipment, InventorySlotType.ringSlot);
			tip.equipmentSlotHelm = SlotOf(equipment, InventorySlotType.helmSlot);
			tip.equipmentSlotNecklace = SlotOf(equipment, InventorySlotType.necklaceSlot);
			tip.equipmentSlotWeapon = SlotOf(equipment, InventorySlotType.weaponSlot);
			tip.equipmentSlotArmor = SlotOf(equipment, InventorySlotType.armorSlot);
			tip.equipmentSlotShield = SlotOf(equipment, InventorySlotType.shieldSlot);
			tip.equipmentSlotGloves = SlotOf(equipment, InventorySlotType.glovesSlot);
			tip.equipmentSlotBoots = SlotOf(equipment, InventorySlotType.bootsSlot);
			tip.emptySocketSprite = Build.Sprite("EmptySocket");
			tip.busySocketSprite = Build.Sprite("BusySocket");
			// y walks down the tooltip, and each section subtracts its height before being placed.
			// The header sits at 190, the sub-header at 162, the first delimiter at 146, the
			// damage line at 126, the last stat at -186, and the hint, when present, at -258.
			float y = 190;
			tip.headerImage = Build.Image("Header", rt, 0, y, 230, 28);
			tip.headerImage.raycastTarget = false;
			tip.headerText = Build.Label("HeaderText", tip.headerImage.transform, 0, 0, "", 220);
			tip.subHeaderGameObject = Build.Rect("SubHeader", rt, 0, y -= 28, 230, 24).gameObject;
			tip.subHeaderText = Build.Label("SubHeaderText", tip.subHeaderGameObject.transform, -30, 0, "", 160);
			tip.socketGameObject = new GameObject[3];
			tip.socketSprite = new Image[3];
			// Three socket icons in a row 20 apart on the sub-header, starting at x 70.
			for (int i = 0; i < 3; i++)
			{
				tip.socketSprite[i] = Build.Image("Socket" + i, tip.subHeaderGameObject.transform, 70 + 20 * i, 0, 16, 16);
				tip.socketSprite[i].raycastTarget = false;
				tip.socketGameObject[i] = tip.socketSprite[i].gameObject;
			}
			tip.delimiter1GameObject = Build.Rect("Delimiter1", rt, 0, y -= 16, 230, 2).gameObject;
			tip.damageDefenseText = Line(rt, "DamageDefense", ref y, out tip.damageDefenseGameObject);
			tip.damagePerSecondText = Line(rt, "DamagePerSecond", ref y, out tip.damagePerSecondGameObject);
			tip.shotsPerSecondText = Line(rt, "ShotsPerSecond", ref y, out tip.shotsPerSecondGameObject);
			tip.shotsAtOnceText = Line(rt, "ShotsAtOnce", ref y, out tip.shotsAtOnceGameObject);
			tip.delimiter2GameObject = Build.Rect("Delimiter2", rt, 0, y -= 12, 230, 2).gameObject;
			tip.statText = new Text[12];
			tip.statGameObject = new GameObject[12];
			for (int i = 0; i < 12; i++) tip.statText[i] = Line(rt, "Stat" + i, ref y, out tip.statGameObject[i]);
			tip.delimiter3GameObject = Build.Rect("Delimiter3", rt, 0, y -= 12, 230, 2).gameObject;
			tip.descriptionText = Line(rt, "Description", ref y, out tip.descriptionGameObject);
			tip.priceText = Line(rt, "Price", ref y, out tip.priceGameObject);
			// Only the tooltip that has an equipment tooltip gets a hint line.
			if (equipmentToolTip != null) tip.hintText = Line(rt, "Hint", ref y, out tip.hintGameObject);
			return tip;
		}

		static Text Line(Transform tip, string name, ref float y, out GameObject line)
		{
			// y is lowered by 20 before the label is placed, so the caller's y ends up at this
			// line.
			Text text = Build.Label(name, tip, 0, y -= 20, "", 220, 20);
			line = text.gameObject;
			return text;
		}

		// One text per PlayerUI field, named after it: strengthText becomes "Strength".
		static void StatTexts(PlayerUI ui, Transform window)
		{
			float y = 310;
			foreach (FieldInfo f in typeof(PlayerUI).GetFields())
			{
				// Only Text fields are used, except the gold text, which Game sets to the
				// inventory's label.
				if (f.FieldType != typeof(Text) || f.Name == "goldInventoryText") continue;
				// Length - 5 drops the first letter, which is added back upper-cased, and the
				// four-letter Text suffix: strengthText has 12 letters, and Substring(1, 7) gives
				// trength.
				string name = char.ToUpper(f.Name[0]) + f.Name.Substring(1, f.Name.Length - 5);
				// Label and value share one row; rows are 22 apart, starting at 288.
				Build.Label(name + "Label", window, -70, y -= 22, name, 140);
				f.SetValue(ui, Build.Label(name, window, 70, y, "", 140));
			}
		}

		static ParticleSystem[] ParticleSystems(string kind, Transform parent)
		{
			string[] colours = Enum.GetNames(typeof(ParticleColor));
			ParticleSystem[] systems = new ParticleSystem[colours.Length];
			for (int i = 0; i < colours.Length; i++)
				systems[i] = Build.Object(kind + colours[i], parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			return systems;
		}

		static Player Player(SlotsScript equipment, Text fps, PotionsDisplay healthPotions, PotionsDisplay manaPotions, GameObject invulnerable)
		{
			// Tagged Player. The Char sprite and the particle and bar children are built before
			// Player is added, so they are already in place when it is attached.
			GameObject go = Build.Object("Player", null, playerStart, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource));
			go.tag = "Player";
			go.GetComponent<CircleCollider2D>().radius = 0.2f;
			Build.Object("Char", go.transform, typeof(SpriteRenderer));
			Build.Object("PoisonParticles", go.transform, typeof(ParticleSystem));
			Build.Object("HealParticles", go.transform, typeof(ParticleSystem));
			Build.Object("ManaHealParticles", go.transform, typeof(ParticleSystem));
			// The health and mana bars float 0.7 and 0.6 above the player, each with a stripe
			// sprite child.
			Build.Object("HealthBarStripe", Build.Object("HealthBar", go.transform, new Vector3(0, 0.7f, 0)).transform, typeof(SpriteRenderer));
			Build.Object("ManaBarStripe", Build.Object("ManaBar", go.transform, new Vector3(0, 0.6f, 0)).transform, typeof(SpriteRenderer));
			Player player = go.AddComponent<Player>();
			go.AddComponent<PlayerUI>();
			player.invulIndicator = invulnerable;
			player.deadPlayer = Build.Sprite("DeadPlayer");
			player.fpsText = fps;
			player.healthDisplay = healthPotions;
			player.manaDisplay = manaPotions;
			Build.Call(healthPotions.GetComponent<Button>().onClick, player, "ClickHealthPotion");
			Build.Call(manaPotions.GetComponent<Button>().onClick, player, "ClickManaPotion");
			player.itemTakeSound = Build.Clip("ItemTake");
			player.goldTakeSound = Build.Clip("GoldTake");
			player.usePotionSound = Build.Clip("UsePotion");
			player.levelUpShedule = Build.Asset<sLevelUpXP>("LevelUpXP");
			player.levelUpShedule.xpToLevelUp = new List<ulong>();
			// Level N needs 100 * N * N to reach the next one.
			for (ulong level = 0; level <= (ulong)DataHolder.Instance.maxPlayerLevel; level++) player.levelUpShedule.xpToLevelUp.Add(100 * level * level);
			player.equipmentSlots = equipment;
			// The weapon slot is found by type in the equipment panel.
			player.handWeaponSlot = SlotOf(equipment, InventorySlotType.weaponSlot);
			// Starting weapons are loaded from Resources by path.
			player.startingSword = Resources.Load<GameObject>("Weapon/Sword/ShortSword");
			player.startingStaff = Resources.Load<GameObject>("Weapon/Staff/ApprenticeStaff");
			player.startingBow = Resources.Load<GameObject>("Weapon/Bow/CrudeBow");
			return player;
		}

		/// <summary>
		/// A root object with the given components, made a prefab before it is returned.
		/// </summary>
		static GameObject Prefab(string name, params Type[] components)
		{
			GameObject go = Build.Object(name, null, components);
			EngineHost.MakePrefab(go);
			return go;
		}

		static GameObject WorldItem(string name, WorldItemType type, WorldItemSubType subType, int count)
		{
			// A pick-up with a trigger circle of radius 0.3 and a sprite of the same name; its
			// type, sub-type and count are set on the WorldItem.
			GameObject go = Build.Object(name, null, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(WorldItem));
			go.GetComponent<SpriteRenderer>().sprite = Build.Sprite(name);
			go.GetComponent<CircleCollider2D>().isTrigger = true;
			go.GetComponent<CircleCollider2D>().radius = 0.3f;
			WorldItem item = go.GetComponent<WorldItem>();
			item.itemType = type;
			item.itemSubType = subType;
			item.count = count;
			return go;
		}

		static GameObject Bag(string name, Vector3 position)
		{
			GameObject go = Build.Object(name, null, position, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Bag));
			go.GetComponent<SpriteRenderer>().sprite = Build.Sprite("Bag");
			go.GetComponent<CircleCollider2D>().isTrigger = true;
			go.GetComponent<CircleCollider2D>().radius = 0.3f;
			Bag bag = go.GetComponent<Bag>();
			// Loot entries are given by type and quality, or by prefab; the helm entry's chance is
			// 0.
			bag.possibleLoot = new List<Bag.BagPossibleLoot>
			{
				new Bag.BagPossibleLoot { itemType = ItemType.weapon, itemQuality = ItemQuality.RANDOM, chance = 100, upToQuantity = 1 },
				new Bag.BagPossibleLoot { itemType = ItemType.ring, itemQuality = ItemQuality.magic, chance = 100, upToQuantity = 1 },
				new Bag.BagPossibleLoot { itemType = ItemType.armor, itemQuality = ItemQuality.epic, chance = 50, upToQuantity = 2 },
				new Bag.BagPossibleLoot { prefab = Resources.Load<GameObject>("Potion/StrengthPotion"), chance = 100, upToQuantity = 1 },
				new Bag.BagPossibleLoot { itemType = ItemType.helm, itemQuality = ItemQuality.rare, chance = 0, upToQuantity = 3 }
			};
			return go;
		}

		static void Pools()
		{
			GameObject playerBullet = Prefab("PlayerBullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BulletNew));
			playerBullet.GetComponent<CircleCollider2D>().isTrigger = true;
			playerBullet.GetComponent<CircleCollider2D>().radius = 0.08f;
			BulletNew bulletNew = playerBullet.GetComponent<BulletNew>();
			bulletNew.rBody = playerBullet.GetComponent<Rigidbody2D>();
			bulletNew.spriteRenderer = Build.Object("BulletImage", playerBullet.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			// bulletImageTransform is set through Build.Set rather than by direct assignment.
			Build.Set(bulletNew, "bulletImageTransform", bulletNew.spriteRenderer.transform);

			GameObject monsterBullet = Prefab("SlugBullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Bullet));
			monsterBullet.GetComponent<CircleCollider2D>().isTrigger = true;
			monsterBullet.GetComponent<CircleCollider2D>().radius = 0.12f;
			Build.Object("BulletSprite", monsterBullet.transform, typeof(SpriteRenderer));
			// The slime bullet data is an asset handed to the prefab's Bullet as bulletSO.
			sBullet slime = Build.Asset<sBullet>("SlugBullet");
			slime.name = "Slime";
			slime.pic = Build.Sprite("Slime");
			slime.hitParticlesColor = ParticleColor.green;
			slime.speed = 6;
			slime.timeToLive = 2;
			slime.damage = 5;
			slime.isPoisoning = true;
			slime.poisonDamage = 2;
			slime.rotationSpeed = 180;
			monsterBullet.GetComponent<Bullet>().bulletSO = slime;

			GameObject slug = Prefab("GreenSlug", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Monster));
			slug.tag = "Monster";
			slug.GetComponent<CircleCollider2D>().radius = 0.4f;
			Build.Object("Sprite", slug.transform, typeof(SpriteRenderer));
			sMonster data = Build.Asset<sMonster>("GreenSlug");
			data.name = "Green Slug";
			data.pic = Build.Sprite("GreenSlug");
			data.hitParticlesColor = ParticleColor.green;
			data.maxSpeed = 1.5f;
			data.maxHealth = 30;
			data.xpGives = 60;
			// poolBulletName must match the SlugBullet pool tag registered below.
			data.poolBulletName = "SlugBullet";
			data.shotInterval = 1.5f;
			data.distanceWhenShot = 6;
			data.additionalDamage = 1;
			GameObject puddle = Prefab("SlugPuddle", typeof(SpriteRenderer), typeof(PuddleSystem));
			puddle.GetComponent<SpriteRenderer>().sprite = Build.Sprite("SlugPuddle");
			data.puddleAfterDeath = puddle.GetComponent<PuddleSystem>();
			GameObject healthPotion = WorldItem("HealthPotion", WorldItemType.wi_Potion, WorldItemSubType.wist_HealthPotion, 1);
			GameObject manaPotion = WorldItem("ManaPotion", WorldItemType.wi_Potion, WorldItemSubType.wist_ManaPotion, 1);
			GameObject gold = WorldItem("Gold", WorldItemType.wi_Gold, WorldItemSubType.none, 1);
			GameObject bag = Bag("Bag", Vector3.zero);
			// The drops and the bag are made prefabs before the drop tables take them.
			foreach (GameObject prefab in new[] { healthPotion, manaPotion, gold, bag }) EngineHost.MakePrefab(prefab);
			data.possibleDrop = new List<sMonster.Drop>
			{
				new sMonster.Drop { prefab = healthPotion, Chance0to100 = 40, minCount = 1, maxCount = 1 },
				new sMonster.Drop { prefab = manaPotion, Chance0to100 = 30, minCount = 1, maxCount = 1 },
				new sMonster.Drop { prefab = gold, Chance0to100 = 90, minCount = 5, maxCount = 25 }
			};
			data.possibleBags = new List<sMonster.DropBag> { new sMonster.DropBag { prefab = bag, Chance0to100 = 25 } };
			slug.GetComponent<Monster>().monsterSO = data;

			ObjectPooler pooler = Build.Object("ObjectPooler", null, typeof(ObjectPooler)).GetComponent<ObjectPooler>();
			// Each tag names a pool of copies of its prefab: 40 player bullets, 30 slug bullets
			// and 10 slugs.
			pooler.pools = new List<ObjectPooler.Pool>
			{
				new ObjectPooler.Pool { tag = "PlayerBullet", prefab = playerBullet, size = 40 },
				new ObjectPooler.Pool { tag = "SlugBullet", prefab = monsterBullet, size = 30 },
				new ObjectPooler.Pool { tag = "GreenSlug", prefab = slug, size = 10 }
			};
		}

		static void Dungeon(Image mapImage)
		{
			GameObject grid = Build.Object("Grid", null);
			Tilemap floor = Build.Object("Floor", grid.transform, typeof(Tilemap)).GetComponent<Tilemap>();
			GameObject walls = Build.Object("Walls", grid.transform, typeof(Tilemap), typeof(TilemapCollider2D));
			// The wall tilemap is tagged Wall and carries the 2D collider.
			walls.tag = "Wall";
			GameObject teleport = Prefab("TeleportDungeonEntrance", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Teleport));
			teleport.GetComponent<CircleCollider2D>().isTrigger = true;
			// The minimap camera sits apart at (100, 100) and starts inactive; the generator
			// receives it together with the minimap image.
			GameObject minimapCamera = Build.Object("MiniMapCamera", null, new Vector3(100, 100, -10), typeof(Camera));
			minimapCamera.SetActive(false);

			DungeonGen gen = Build.Object("DungeonGen", null, typeof(DungeonGen)).GetComponent<DungeonGen>();
			gen.floorTiles = floor;
			gen.wallTiles = walls.GetComponent<Tilemap>();
			gen.teleportPrefab = teleport;
			// The floor has two tile variants; each wall side has one.
			gen.floorTile = new[] { Tile("Floor0"), Tile("Floor1") };
			gen.centerTile = Tile("Center");
			gen.wallTile = new[] { Tile("Wall") };
			gen.upperWall = new[] { Tile("UpperWall") };
			gen.bottomWall = new[] { Tile("BottomWall") };
			gen.rightWall = new[] { Tile("RightWall") };
			gen.leftWall = new[] { Tile("LeftWall") };
			gen.outerLUWall = Tile("OuterLU");
			gen.outerRUWall = Tile("OuterRU");
			gen.outerLBWall = Tile("OuterLB");
			gen.outerRBWall = Tile("OuterRB");
			gen.innerLUWall = Tile("InnerLU");
			gen.innerRUWall = Tile("InnerRU");
			gen.innerLBWall = Tile("InnerLB");
			gen.innerRBWall = Tile("InnerRB");
			// Field 100 by 100, 12 rooms, room sizes from 7 to 13, a 21 by 21 boss room and 200
			// arrange attempts.
			gen.fieldWidth = 100;
			gen.fieldHeight = 100;
			gen.roomsCount = 12;
			gen.arrangeAttempts = 200;
			gen.roomSizeMin = 7;
			gen.roomSizeMax = 13;
			gen.bossRoomSizeX = 21;
			gen.bossRoomSizeY = 21;
			gen.screenCamera = minimapCamera.GetComponent<Camera>();
			gen.miniMapImage = mapImage;
		}

		static Tile Tile(string name)
		{
			// Each tile is an asset whose sprite has the tile's name.
			Tile tile = Build.Asset<Tile>(name);
			tile.sprite = Build.Sprite(name);
			return tile;
		}

		// The town beside the player's start: a teleport, a bag, a health potion and some gold.
		static void World()
		{
			// These are live scene objects, not prefabs, placed at offsets from playerStart: the
			// teleport at (-8, 8), the bag at (-12.8, 8), the potion at (-12, 6) and 50 gold at
			// (-11, 6).
			GameObject town = Build.Object("TeleportTown", null, playerStart + new Vector3(4, 0, 0), typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Teleport));
			town.GetComponent<CircleCollider2D>().isTrigger = true;
			town.GetComponent<CircleCollider2D>().radius = 0.4f;
			Bag("Bag", playerStart + new Vector3(-0.8f, 0, 0));
			WorldItem("HealthPotion", WorldItemType.wi_Potion, WorldItemSubType.wist_HealthPotion, 1).transform.position = playerStart + new Vector3(0, -2, 0);
			WorldItem("Gold", WorldItemType.wi_Gold, WorldItemSubType.none, 50).transform.position = playerStart + new Vector3(1, -2, 0);
		}
	}
}
