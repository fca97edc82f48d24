using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The menu's buttons: a difficulty, then a player count that starts the match through the
/// loading screen.
/// </summary>
public class MainMenuBehaviour : MonoBehaviour
{
    public void SetDifficulty(int difficulty)
    {
        GameManager.instance.difficulty = (Difficulty)difficulty;
    }

    public void Play(int numOfPlayers)
    {
        GameManager.instance.numOfPlayers = numOfPlayers;
        // Each match adds its players' pads again.
        InputSystem.Controls.Clear();
        SceneManager.LoadScene(GameManager.instance.scenesNames[Scenes.Load]);
    }
}
