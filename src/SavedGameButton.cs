/*
 * Sends its own position among its siblings, as the chosen save index, to the one LoadGameMenu in
 * the scene.
 */
using UnityEngine;

public class SavedGameButton : MonoBehaviour
{
    public void ClickSavedGameButton()
    {
        int index = transform.GetSiblingIndex();
        Debug.Log("Saved game choosen: " + index);

        LoadGameMenu[] loadGameMenu = FindObjectsOfType<LoadGameMenu>();
        // With no menu, or with several, nothing is selected.
        if(loadGameMenu.Length == 1)
        {
            loadGameMenu[0].SetActiveSavedGame(index);
        }
        else
        {
            Debug.Log("SavedGameButton: LoadGameMenu not found!");
        }
    }
}
