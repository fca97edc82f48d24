/*
 * Shows the final count as "x" plus the number, so 7 shows as x7, and returns to the menu when
 * Start is pressed on any gamepad.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverCanvasBehaviour : MonoBehaviour
{
    public GameController controller;
    public Text txt_total_lanches;
    public Text lbl_infoText;

    public void ShowGameOver(int numOfLanches)
    {
        gameObject.SetActive(true);
        txt_total_lanches.text = "x" + numOfLanches.ToString();
    }

    private void Update()
    {
        if (InputSystem.AnyGamePadButtonDown(XboxCtrlrInput.XboxButton.Start))
        {
            controller.GoToMenu();
        }
    }
}
