/*
 * Runs a new-game screen. Each time it is enabled, it fits the panel to the screen, stores a fresh
 * StartGameModeInfo on DataHolder (warrior, normal difficulty), and clears the name and Play
 * button. The class buttons change the start mode and highlight one button. Typing a name or
 * clicking the random-name button writes playerName only when no save folder of that name exists
 * under DataHolder.savesPath. Play then asks a ScenesChanger in the scene to load the play scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class NewGameMenu : MonoBehaviour {

    string[] randomNames;

    public InputField inputField;

    public Image warriorButton;
    public Image wizardButton;
    public Image rogueButton;

    public Sprite normalSprite;
    public Sprite pressedSprite;

    public Text errorMessageText;
    public Button PlayButton;

    void OnEnable () {
        RectTransform mainPanelTransform = GetComponent<RectTransform> ();
        // The panel's height becomes canvasScalerYresolution and its width keeps the screen's
        // aspect; with a reference of 1080.0 on a 1920x720 screen, ratio is 1.5 and the size is
        // 2880x1080.
        float ratio = DataHolder.Instance.canvasScalerYresolution / Screen.height;
        mainPanelTransform.sizeDelta = new Vector2 (Screen.width * ratio, Screen.height * ratio);

        // A new object on every enable keeps an earlier visit's class or name from carrying over.
        StartGameModeInfo startGameModeInfo = new StartGameModeInfo ();
        startGameModeInfo.savedGame = null;
        startGameModeInfo.startMode = StartGameOptions.newWarrior;
        startGameModeInfo.difficulty = GameDifficulty.normal;

        DataHolder.Instance.startGameModeInfo = startGameModeInfo;

        SetActiveClassButton (PlayerClass.warrior);
        inputField.text = string.Empty;
        PlayButton.interactable = false;
    }

    void Start () {
        TextAsset affixNamesText = Resources.Load<TextAsset> ("Text/ItemsAffix");
        // Each non-empty line becomes one name; splitting on both '\r' and '\n' stops CRLF endings
        // from producing blank entries.
        randomNames = affixNamesText.text.Split (new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    public void ClickSetRandomName () {
        if (randomNames != null) {
            // At most 150 random draws; if every drawn name already has a save folder, the field
            // and playerName stay unchanged.
            for (int i = 0; i < 150; i++) {
                int index = Random.Range (0, randomNames.Length);

                if (CheckIfNameDirExists (randomNames[index]) == false) {
                    inputField.text = randomNames[index];
                    DataHolder.Instance.startGameModeInfo.playerName = randomNames[index];

                    break;
                }
            }
        }
    }

    bool CheckIfNameDirExists (string name) {
        return (Directory.Exists (DataHolder.savesPath + "/" + name));
    }

    public void ClickPlayButton () {
        // An empty name only disables the button and loads nothing.
        if (DataHolder.Instance.startGameModeInfo.playerName == string.Empty) {
            PlayButton.interactable = false;
            return;
        }

        ScenesChanger scenesChanger = FindObjectOfType<ScenesChanger> ();

        if (scenesChanger != null) {
            scenesChanger.LoadPlayScene ();

        } else {
            Debug.Log ("LoadGameMenu: can't find SceneChanger");
        }
    }

    void SetActiveClassButton (PlayerClass classButton) {
        // All three buttons are reset first so that only the chosen one shows pressedSprite.
        warriorButton.sprite = normalSprite;
        wizardButton.sprite = normalSprite;
        rogueButton.sprite = normalSprite;

        switch (classButton) {
            case PlayerClass.warrior:
                warriorButton.sprite = pressedSprite;
                break;

            case PlayerClass.rogue:
                rogueButton.sprite = pressedSprite;
                break;

            case PlayerClass.wizard:
                wizardButton.sprite = pressedSprite;
                break;
        }
    }

    public void ClickClassButton (int classButtonNumber) {
        // Values 0, 1 and 2 map to warrior, wizard and rogue; any other value leaves the mode and
        // highlight unchanged.
        switch (classButtonNumber) {
            case 0:
                DataHolder.Instance.startGameModeInfo.startMode = StartGameOptions.newWarrior;
                SetActiveClassButton (PlayerClass.warrior);

                break;
            case 1:
                DataHolder.Instance.startGameModeInfo.startMode = StartGameOptions.newWizard;
                SetActiveClassButton (PlayerClass.wizard);

                break;
            case 2:
                DataHolder.Instance.startGameModeInfo.startMode = StartGameOptions.newRogue;
                SetActiveClassButton (PlayerClass.rogue);

                break;
        }
    }

    public void OnNameValueChanged () {
        // Hidden and turned off first so the message and Play only ever reflect the current text.
        errorMessageText.gameObject.SetActive (false);
        PlayButton.interactable = false;

        if (inputField.text == string.Empty) {
            return;
        }

        // A taken or empty name leaves playerName at its last accepted value, but Play stays
        // disabled.
        if (CheckIfNameDirExists (inputField.text)) {
            errorMessageText.gameObject.SetActive (true);
            errorMessageText.text = "Name already exists";

        } else {
            DataHolder.Instance.startGameModeInfo.playerName = inputField.text;
            PlayButton.interactable = true;
        }
    }
}
