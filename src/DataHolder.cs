/*
 * Global holder reached through the static Instance, created with the type: components register
 * themselves into its fields (ItemGenerator does so in Awake) and others read them. It also keeps
 * game-wide limits and flags, and a pause that freezes Time.timeScale.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class DataHolder
{
    public static DataHolder Instance = new DataHolder();

    public StartGameModeInfo startGameModeInfo;
    public Player player;
    public CameraController cameraController;
    public LogWindow log;
    public WindowsManager windowsManager;
    public ParticleManager particleManager;
    public ItemGenerator itemGenerator;
    public CombatTextController combatTextController;
    public LoadSaveManager loadSaveManager;
    public SkinManager skinManager;
    public BulletManager bulletManager;


    private float timeScaleHoldForPause = 1f;               //time Scale holder for pause function

    public int maxHealthPotions = 10;
    public int maxManaPotions = 10;

    public int maxPlayerLevel = 50;
    public static bool isPaused = false;

    public float canvasScalerYresolution = 900f;

    public static bool isDragging = false;
    public static ulong SharedStashGold = 0;

    public static string savesPath = Application.persistentDataPath + "/Saves";
    public static UserKeys keys = new UserKeys();

    public DataHolder() { }

    public void PauseGame()
    {
        // Saves the current scale so ResumeGame can restore it; calls must alternate, since a
        // second pause would save 0.
        timeScaleHoldForPause = Time.timeScale;
        Time.timeScale = 0f;
        isPaused = true;
        GC.Collect();
    }

    public void ResumeGame()
    {
        Time.timeScale = timeScaleHoldForPause;
        isPaused = false;
    }



}
