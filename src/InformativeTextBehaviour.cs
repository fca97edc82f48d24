/*
 * Shows and hides an info text through the Enter and Exit Animator triggers. OnEnterEnd puts in
 * the next text from InformativeTextManager, and OnExitEnd hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class InformativeTextBehaviour : MonoBehaviour {

    private const string ENTER = "Enter";
    private const string EXIT = "Exit";

    public Animator animator;
    public Text lbl_infoText;

    public void Enter()
    {
        gameObject.SetActive(true);
        ResetTrigger();
        animator.SetTrigger(ENTER);
    }

    public void Exit()
    {
        ResetTrigger();
        animator.SetTrigger(EXIT);
    }

    public void OnEnterEnd()
    {
        // set a new random text
        lbl_infoText.text = InformativeTextManager.Instace.GetRandomText();
    }

    public void OnExitEnd()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing both triggers keeps a leftover Enter or Exit from firing after the opposite one.
    /// </summary>
    private void ResetTrigger()
    {
        animator.ResetTrigger(ENTER);
        animator.ResetTrigger(EXIT);
    }
}
