/*
 * Drives the load-game screen. On enable it sizes itself to the canvas, gets every saved game from
 * the load/save manager, rebuilds one button per save under the content transform and clears any
 * pending start info. Picking a save fills DataHolder.Instance.startGameModeInfo and enables Play
 * and Delete. Picking the same player name again starts play. Delete asks a yes/no question; its
 * callback removes that player's save folder and reruns OnEnable to refresh the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LoadGameMenu : MonoBehaviour
{
    public GameObject savedGameButtonPrefab;
    public Transform savedGamesContentTransform;
    public Button playButton;
    public Button deleteButton;
    public List<Sprite> allSkins;

    private List<LoadSaveManager.SavedGame> savedGames;

    private void OnEnable()
    {
        RectTransform rt = GetComponent<RectTransform>();
        // k converts screen pixels to canvas units. With canvasScalerYresolution 1080 and a
        // 540-pixel-high screen, k is 2, so a 960x540 screen gives a 1920x1080 sizeDelta.
        float k = DataHolder.Instance.canvasScalerYresolution / Screen.height;
        rt.sizeDelta = new Vector2(Screen.width * k, Screen.height * k);

        // Both buttons stay disabled until a save is picked, because the selection is cleared at
        // the end of this method.
        SetActivePlayAndDeleteButtons(false);
        savedGames = DataHolder.Instance.loadSaveManager.GetAllSavedGames();
        Debug.Log("saved games: " + savedGames.Count);

        if (savedGamesContentTransform.childCount > 0)
        {
            // Unity's Destroy is deferred to the end of the frame, so the old buttons are still
            // children while this loop and the rebuild below run.
            for (int i = savedGamesContentTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(savedGamesContentTransform.GetChild(i).gameObject);
            }
        }

        CreateAllSavedGameButtons();
        // Clearing the selection makes the first click on any save go through the selection branch
        // of SetActiveSavedGame rather than the instant-play branch.
        DataHolder.Instance.startGameModeInfo = null;
    }

    private void CreateAllSavedGameButtons()
    {
        if (savedGames.Count > 0)
        {
            for (int i = 0; i < savedGames.Count; i++)
            {
                // Buttons are added in savedGames order, which GetAllSavedGames returns newest
                // first.
                GameObject buttonGO = Instantiate(savedGameButtonPrefab, Vector3.zero, Quaternion.identity);
                buttonGO.transform.SetParent(savedGamesContentTransform, false);

                Text buttonText = buttonGO.transform.Find("Text").GetComponent<Text>();
                Image buttonImage = buttonGO.transform.Find("Image").GetComponent<Image>();

                if (buttonText != null)
                {
                    // The label has three lines: the last write time, the player name in orange
                    // via a rich-text color tag, and "Level N" plus the class name.
                    buttonText.text = savedGames[i].lastWriteString + "\r\n" +
                    "<color=orange>" + savedGames[i].playerStats.playerName +
                     "</color>" + "\r\n" +
                    "Level " + savedGames[i].playerStats.level + " " +
                     GetClassString(savedGames[i].playerStats.playerClass);
                }
                if (buttonImage != null)
                {
                    buttonImage.sprite = DataHolder.Instance.skinManager.GetSkinSprite(savedGames[i].playerStats.skinNumber);
                }
            }
        }
    }

    private string GetClassString(PlayerClass cls)
    {
        switch (cls)
        {
            case PlayerClass.warrior:
                return "Warrior";
            case PlayerClass.rogue:
                return "Rogue";
            case PlayerClass.wizard:
                return "Wizard";
        }
        // Any class value not listed above shows as "Unknown".
        return "Unknown";
    }

    public void SetActiveSavedGame(int savedGameIndex)
    {
        if (savedGameIndex >= savedGames.Count)
        {
            return;
        }

        // A second pick of the save already selected, matched by player name, starts the game
        // instead of selecting it again.
        if (DataHolder.Instance.startGameModeInfo != null && DataHolder.Instance.startGameModeInfo.playerName == savedGames[savedGameIndex].playerStats.playerName)
        {
            ClickPlayButton();
            return;
        }

        // The chosen SavedGame travels inside the start info; LoadSaveManager.RestoreSlotsFromSave
        // later reads startGameModeInfo.savedGame from it.
        StartGameModeInfo st = new StartGameModeInfo();
        st.difficulty = GameDifficulty.normal;
        st.savedGame = savedGames[savedGameIndex];
        st.startMode = StartGameOptions.loadGame;
        st.playerName = savedGames[savedGameIndex].playerStats.playerName;
        st.skinNumber = savedGames[savedGameIndex].playerStats.skinNumber;
        DataHolder.Instance.startGameModeInfo = st;

        SetActivePlayAndDeleteButtons(true);
    }

    public void SetActivePlayAndDeleteButtons(bool makeActive)
    {
        // If either button is unassigned, neither one changes.
        if (playButton != null && deleteButton != null)
        {
            playButton.interactable = makeActive;
            deleteButton.interactable = makeActive;
        }
    }

    public void ClickDeleteButton()
    {
        if (DataHolder.Instance.startGameModeInfo != null)
        {
            DataHolder.Instance.windowsManager.OpenYesNoDialog("Delete " + DataHolder.Instance.startGameModeInfo.playerName + "?", YesNoDialogCallback);
        }
    }

    public bool YesNoDialogCallback(bool answer)
    {
        if(answer == true )
        {
            Debug.Log("DELETE");
            // Removes savesPath/playerName recursively, the folder that SaveCharAndSlots writes
            // for that name. OnEnable then rebuilds the list and clears the selection.
            Directory.Delete(DataHolder.savesPath + "/" + DataHolder.Instance.startGameModeInfo.playerName, true);
            OnEnable();
        }
        return true;
    }

    public void ClickPlayButton()
    {
        // Expects startGameModeInfo to be set; the Play button only becomes interactable after
        // SetActiveSavedGame sets it.
        if (DataHolder.Instance.startGameModeInfo.savedGame != null)
        {
            ScenesChanger sc = FindObjectOfType<ScenesChanger>();
            if (sc != null)
            {
                sc.LoadPlayScene();
            }
            else
            {
                Debug.Log("LoadGameMenu: can't find SceneChanger");
            }
        }
    }
}
