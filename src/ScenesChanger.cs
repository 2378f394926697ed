/*
 * Loads the scene named Game in place of the current one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScenesChanger : MonoBehaviour
{
    public void LoadPlayScene()
    {
        SceneManager.LoadScene("Game");
    }
}
