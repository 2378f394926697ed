/*
 * Drives the settings window. On each enable it shows the first sub-window and fills the
 * resolution list once. It also copies the current fullscreen and quality state into the controls
 * and reapplies the selected resolution. The UI callbacks then write volume to two audio mixers
 * and send quality level, fullscreen mode and resolution straight to Unity. doFullScreen and
 * currentResolutionIndex are shared, so changing either resolution or fullscreen reapplies the
 * other.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsWindowScript : MonoBehaviour
{
    //Есть вложенные окна: Системные, Звуки, Клавиши
    public GameObject[] subWindows;
    int currentSubWindow;

    public AudioMixer soundsMixer;
    public AudioMixer musicMixer;

    public Dropdown resolutionDropDown;
    public Toggle fullScreenToggle;
    public Dropdown qualityDropDown;

    Resolution[] resolutions;
    /// <summary>
    /// A value of -1 means the resolution list has not been built yet; SetResolutionsDD uses it as
    /// a once-only guard.
    /// </summary>
    int currentResolutionIndex = -1;

    bool doFullScreen;

    private void OnEnable()
    {
        Initialize();
        SetResolutionsDD();
        SetFullScreenToggle();
        SetQualityDropDown();

        SetResolution(currentResolutionIndex);
    }

    private void SetQualityDropDown()
    {
        qualityDropDown.value = QualitySettings.GetQualityLevel();
        qualityDropDown.RefreshShownValue();
    }

    private void SetFullScreenToggle()
    {
        doFullScreen = Screen.fullScreen;
        fullScreenToggle.isOn = Screen.fullScreen;
    }

    // Установка выпадающего списка с разрешениями экрана
    private void SetResolutionsDD()
    {
        if (currentResolutionIndex != -1)
        {
            return;
        }

        // находим подходящие разрешения
        resolutions = Screen.resolutions;
        resolutionDropDown.ClearOptions();
        List<string> options = new List<string>();

        // Устанавливаем текущее разрешение как первый вариант
        currentResolutionIndex = 0;
        // Index 0 stays selected if no listed mode matches the current screen; when several
        // entries share the size, for example at different refresh rates, the last one wins.
        for (int i = 0; i < resolutions.Length; i++)
        {
            options.Add(resolutions[i].width + "x" + resolutions[i].height);
            // находим текущее разрешение
            if (resolutions[i].width == Screen.currentResolution.width)
            {
                if (resolutions[i].height == Screen.currentResolution.height)
                {
                    currentResolutionIndex = i;
                }
            }
        }

        resolutionDropDown.AddOptions(options);
        resolutionDropDown.value = currentResolutionIndex;
        resolutionDropDown.RefreshShownValue();
    }

    // Настройка - скрыть все вложенные окна и открыть первое
    private void Initialize()
    {
        if (subWindows.Length > 0)
        {
            for (int i = 0; i < subWindows.Length; i++)
            {
                subWindows[i].SetActive(false);
            }
        }
        currentSubWindow = 0;
        subWindows[currentSubWindow].SetActive(true);
    }

    // Настройка уровня громкости в SoundsMixer
    public void SetSoundsVolume(float volume)
    {
        // Writes the value unchanged to the mixer's exposed parameter named volume; music uses a
        // separate mixer with the same parameter name.
        soundsMixer.SetFloat("volume", volume);
    }

    public void SetMusicVolume(float volume)
    {
        musicMixer.SetFloat("volume", volume);
    }

    // Настройка уровня графики по индексу из выпадающего списка
    public void SetQuality(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex);
    }

    // Установить полноэкранный режим/оконный режим
    public void SetFullScreen(bool isFullscreen)
    {
        doFullScreen = isFullscreen;
        Screen.fullScreen = isFullscreen;
        // Reapplies the stored resolution so that Screen.SetResolution receives the new fullscreen
        // flag.
        SetResolution(currentResolutionIndex);
    }

    // Установить разрешение экрана по индексу из выпадающего списка
    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, doFullScreen);
        currentResolutionIndex = resolutionIndex;
    }

    // Открытие вложенного окна
    public void OpenSubWindow(int windowIndex)
    {
        // Reselecting the open sub-window, or an index past the end, is ignored.
        if (windowIndex == currentSubWindow || windowIndex >= subWindows.Length)
        {
            return;
        }

        subWindows[currentSubWindow].SetActive(false);
        currentSubWindow = windowIndex;
        subWindows[currentSubWindow].SetActive(true);
    }
}
